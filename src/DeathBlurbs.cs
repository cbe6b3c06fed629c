/*
 * Picks a random flavour line about how the player died and shows it in a UI Text. The cause is
 * held in a static field, so SetDeathReason on any instance sets what DisplayDeathText on any
 * instance shows. The text table is built on the first display, with one string array per DeathBy
 * value. A failure while picking falls back to an empty text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DeathBlurbs : MonoBehaviour
{
    /// <summary>
    /// Init indexes the table by each member's int value and sizes it by the member count. Adding a
    /// member grows the table automatically, but its slot stays null until Init assigns an array.
    /// </summary>
    public enum DeathBy
    {
        BloodLeafTree,
        Kappa,
        Komainu,
        LanternGhost,
        Namazin,
        NightGlider,
        Tenglin,
        WailingWaves,
        Smashable,
        Fall,
        LowObstacle,
        HighObstacle,
        NONE
    }

    /// <summary>
    /// This is a jagged table indexed by (int)DeathBy. Its outer length is the enum's member count,
    /// 13 here, and any slot with no array assigned stays null.
    /// </summary>
    private string[][] deathBlurbTexts;

    [SerializeField]
    private Text deathBlurbText;

    /// <summary>
    /// Never reset here. Before any SetDeathReason call it holds the enum's first member,
    /// BloodLeafTree, since a static enum field starts at zero.
    /// </summary>
    private static DeathBy deadWay;

    public static DeathBy DeadWay
    {
        get { return deadWay; }
    }

    private void Init()
    {
        deathBlurbTexts = new string[Enum.GetNames(typeof(DeathBy)).Length][];
        // NONE maps to a single empty string, so it clears the text rather than failing.
        deathBlurbTexts[(int)DeathBy.NONE] = new [] 
        { 
            String.Empty
        };


        deathBlurbTexts[(int)DeathBy.Tenglin] = new []
        {
            "If a Tenglin shouts in the forest and there's no one to hear it does he make a sound?",
            "Did you know that no one has ever seen a Tenglin take their mask off?",
            "They say it's better to avoid the club than to get a bruised forehead!",
        };

        deathBlurbTexts[(int)DeathBy.NightGlider] = new []
        {
            "It's an ill bird that spits fire at your face.",
            "Birds of prey do not sing. They do, however, breathe fire.",
            "They say that when a heron reaches a certain age its cry becomes a fire in its throat.",
        };

        deathBlurbTexts[(int)DeathBy.BloodLeafTree] = new []
        {
            "Old trees are not to be bent. Grinning trees are to be avoided entirely.",
            "If you take shade, do it under a large tree. Just not this one.",
            "When a tree is dangerous, so is the root.",
        };

        deathBlurbTexts[(int)DeathBy.LanternGhost] = new []
        {
            "A lantern in the daylight is a useless thing. Sometimes even dangerous!",
            "Rather one lantern without a wick than a thousand with a tongue.",
            "No Eve! Don't go into the light!",
        };

        deathBlurbTexts[(int)DeathBy.WailingWaves] = new []
        {
            "No wind, no waves. So where did that one come from?",
            "Surf's up! Now where did I put that longboard?",
            "Even the greatest wave breaks when it meets an island. But no one is an island in their own right.",
        };

        deathBlurbTexts[(int)DeathBy.Kappa] = new []
        {
            "They say that a Kappa can be pacified by gifting him a cucumber. Too bad we only brought tomatoes.",
            "Even a Kappa can be swept away by a rushing river. Unfortunately for us this one stayed in the pond.",
            "The lotus flower springs from the mud. But so does that thing! Yuck!",
        };

        deathBlurbTexts[(int)DeathBy.Komainu] = new []
        {
            "The wise men say it's good to watch for the spark before the fire.",
            "They say the eyes of the most masterful statues follow you as you pass. I wish they'd stop staring at me!",
            "I'm pretty sure those statues aren't in line with the fire safety regulations...",
        };

        deathBlurbTexts[(int)DeathBy.Namazin] = new []
        {
            "On the wide open seas, the fish catch you.",
            "I think we need a bigger boat...",
            "That's it! I'm never eating sushi again, now that I've seen what its made of!",
        };

        deathBlurbTexts[(int)DeathBy.HighObstacle] = new []
        {
            "She who trips and falls should not blame her foot. They should blame that stupid bump in the road!",
            "They say that even the stone you trip on is part of your journey. But did anyone tell the stone?",
            "Fall down seven times, stand up eight.",
            "A jump can overcome many things. Including this obstacle.",
            "As beautifully rendered as these obstacles are, I don't think you need to inspect them quite so closely...",
            "When in a hurry, it's often best to go around!",
            "Wise men say that the obstacle is the path. I tend to disagree.",
            "Like water running down a stream, you should flow past the obstacles with ease. Not run into them like that!",
            "You are a delicate flower and that obstacle is a solid block of matter. Doesn't make for a fair wrestling match at all!",
        };

        deathBlurbTexts[(int)DeathBy.Fall] = new []
        {
            "Even the monkey may fall from the tree. But it will just climb back up again!",
            "Nope, that's not where I hid the shortcut. I wish I'd remember where I left it...",
            "A fallen leaf does not return do the branch. Good thing you're not a leaf huh?",
            "The master has fallen more times the beginner has even leaped.",
            "I don't fear falling. I fear hitting the bottom!"
        };

        deathBlurbTexts[(int)DeathBy.Smashable] = new []
        {
            "Sometimes a good offense is the best defense. Charge!",
            "Some walls on your path are just gates to be forced open.",
            "I feel we'd need a different tactic to tackle this obstacle.",
            "I think it's really fun to break stuff to bits! But it's not so great when the stuff breaks me back...",
            "No barricade can stop the wind from breathing. So make like the wind and BLOW IT UP!!!",
        };
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so a 3-line array yields index 0, 1
    /// or 2. An empty array would yield 0 and throw.
    /// </summary>
    private string GetDeathText(string[] texts)
    {
        return texts[UnityEngine.Random.Range(0, texts.Length)];
    }

    /// <summary>
    /// Only records the reason, and nothing is shown until DisplayDeathText.
    /// </summary>
    public void SetDeathReason(DeathBlurbs.DeathBy deathReason)
    {
        deadWay = deathReason;
    }

    public void DisplayDeathText()
    {
        // Built once per instance on first use, not in Awake.
        if (deathBlurbTexts == null)
        {
            Init();
        }

        // A slot with no array, as for LowObstacle, makes GetDeathText throw on texts.Length. This
        // catch logs the exception and blanks the text.
        try
        {
            deathBlurbText.text = GetDeathText(deathBlurbTexts[(int)deadWay]);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            deathBlurbText.text = string.Empty;
        }   
    }
}
