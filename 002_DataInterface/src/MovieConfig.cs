/*
 * Holds the single flag that WriteToCache serializes; XmlSerializer needs the public parameterless
 * constructor.
 */
using System.Xml.Serialization;

public class MovieConfig
{
    public bool HasPlayed;

    public MovieConfig() { }

    public MovieConfig(MovieConfig sourceData)
    {
        this.HasPlayed = sourceData.HasPlayed;
    }

    public MovieConfig(bool hasPlayed)
    {
        this.HasPlayed = hasPlayed;
    }
}
