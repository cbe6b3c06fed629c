/*
 * Wraps one piece asset: it parses the asset's JSON through Loader.LoadPieceData and keeps the
 * pieces, themes, category and allowed difficulty range the loader produced.
 */
using System.Collections.Generic;
using static Theme;
using UnityEngine;

namespace LevelDecoder
{
    public class PieceFile : FileData
    {
        public const string IgnoredCategory = "_ignore";

        public string path;

        string _name;

        public PieceFile() : base()
        {

        }

        /// <summary>
        /// The parameterless base constructor still runs first, so the lists exist before ParseData
        /// replaces them.
        /// </summary>
        public PieceFile(TextAsset file)
        {
            this.content = file;
            ParseData();
        }

        public string Name
        {
            get
            {
                // The name is taken from the asset on first read and cached; if content is null at
                // that point the empty string sticks until Name is set again.
                if (this._name == null)
                {
                    if (content != null)
                        this._name = content.name;
                    else
                        this._name = string.Empty;
                }
                return this._name;
            }
            set { this._name = value; }
        }
        public string Category { get; set; }
        public int MinDifficulty { get; set; }
        public int MaxDifficulty { get; set; }

        public void ParseData()
        {
            if (content == null) return;
            // LoadPieceData resets Loader.pieceToLoad, so the settings must be read from it only
            // after this call returns.
            this.trackPieces = Loader.LoadPieceData(SimpleJSON.JSON.Parse(content.text));
            this.MinDifficulty = Loader.pieceToLoad.MinDifficulty;
            this.MaxDifficulty = Loader.pieceToLoad.MaxDifficulty;
            this.Category = Loader.pieceToLoad.Category;
            this.themesToUse = new List<ThemeType>(Loader.pieceToLoad.themesToUse);
        }

        /// <summary>
        /// The copy gets its own lists but shares the PieceData objects and the asset; path and
        /// meta are not copied.
        /// </summary>
        public PieceFile Copy()
        {
            return new PieceFile
            {
                Name = this.Name,
                content = this.content,
                Category = this.Category,
                themesToUse = new List<ThemeType>(this.themesToUse),
                MinDifficulty = this.MinDifficulty,
                MaxDifficulty = this.MaxDifficulty,
                trackPieces = new List<PieceData>(this.trackPieces)
            };
        }

        public void SetDifficultyLimits(int min, int max)
        {
            this.MinDifficulty = min;
            this.MaxDifficulty = max;
        }
    }
}
