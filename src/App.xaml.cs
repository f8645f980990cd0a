/*
 * Switches the app's string resources between the English and Polish dictionaries at run time.
 */
using MelsaFen.Win.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Resources;

namespace MelsaFen.Win
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A null or empty language falls back to the saved "lang" setting. Any value other than
        /// "English" or "Polish", including an empty setting, loads the English file.
        /// </summary>
        public void SetLanguageDictionary(string language = null)
        {
            if (language == null || language == string.Empty || language =="")
                language = VpnHelper.GetValue("lang");

            try
            {
                // Removes the currently merged language dictionary before the new one is added. A
                // dictionary with a null Source makes ToString throw; that is logged and the new
                // dictionary is still added.
                foreach (var item in Current.Resources.MergedDictionaries)
                {
                    if (item != null)
                    {
                        if (item.Source.ToString().Contains("StringResources.xaml") || item.Source.ToString().Contains("StringResourcepl.xaml"))
                        {
                            App.Current.Resources.MergedDictionaries.Remove(item);
                            // Leaving the loop right after Remove stops enumeration of a modified
                            // collection, which would throw. Only the first match is removed.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
            }

            ResourceDictionary dict = new ResourceDictionary();
            switch (language)
            {
                case "English":
                    dict.Source = new Uri("..\\Assets\\Languages\\StringResources.xaml", UriKind.Relative);
                    break;
                case "Polish":
                    dict.Source = new Uri("..\\Assets\\Languages\\StringResourcepl.xaml", UriKind.Relative);
                    break;
                default:
                    dict.Source = new Uri("..\\Assets\\Languages\\StringResources.xaml", UriKind.Relative);
                    break;
            }
            // Added last so its keys take precedence over the earlier merged dictionaries.
            Current.Resources.MergedDictionaries.Add(dict);
        }
    }
}
