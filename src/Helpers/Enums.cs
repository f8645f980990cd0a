/*
 * Declares two enums: one with two members and one with five.
 */
namespace MelsaFen.Win.Helpers
{
    public enum lastSelectedType {
        isCountry,
        isChannel
    }

    internal enum typeApps {
        chrome,
        firefox,
        facebook,
        twitter,
        youtube
    }
}
