/// <summary>
/// Holds a text label and an array of any element type, each read and written through a property.
/// </summary>
public class ImageDebug<T>
{
    private string misc1type;
    private T[] miscData;

    public string Misc1
    {
        get { if (misc1type != string.Empty)
            {
                return misc1type;
            } return string.Empty; }
        set { misc1type = value; }
    }

    public T[] MiscData
    {
        get { return miscData; }
        set { miscData = value; }
    }
}
