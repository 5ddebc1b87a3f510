/*
 * Names the two interface languages: English and Japanese.
 */
namespace CloverPitAllInOne.UI
{
    public enum ModLanguage
    {
        English,
        Japanese
    }
}
