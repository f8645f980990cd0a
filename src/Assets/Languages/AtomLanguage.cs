#region NameSpaces

using MelsaFen.Win.Helpers;
using System;
using System.Windows;

#endregion

namespace MelsaFen.Win.Assets.Languages
{
    /// <summary>
    ///   This class shows the word of multiple languages
    /// </summary>
    public static class AtomLanguage
    {
        #region Methods
        /// <summary>
        ///   This method will get the value of language word from language dictionary on the b ase of resource key
        /// </summary>
        /// <param name="resKey"> The resource Key </param>
        public static string GetValue(string resKey)
        {
            try
            {
                // FindResource throws when the key is missing; the catch turns that into an empty
                // string.
                return (string)Application.Current.FindResource(resKey);
            }
            catch (Exception e)
            {
                AtomLogger.LogException(e);
                // Callers get an empty string instead of an exception for a missing or non-string
                // resource.
                return string.Empty;
            }
        }
        #endregion
    }
}
