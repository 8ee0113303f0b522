using System;
using System.Collections.Generic;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Cocoa
{
    public class KeyConverter : IKeyConverter
    {
        public KeyConverter()
        {
        }

        /// <summary>
        /// Apply this converter to create a new dictionary of key -> command mappings that contain
        /// platform specific key descriptions.
        /// </summary>
        /// <returns>A dictionary of key -> command mappings that contain platform specific key descriptions.</returns>
        /// <param name="bindingList">The original dictionary of key -> command mappings.</param>
        public Dictionary<string,string> ConvertToPlatformSpecific(Dictionary<string,string> bindingList)
        {
            var convertedDictionary = new Dictionary<string, string>();
            foreach (var binding in bindingList)
            {
                var newKey = binding.Key.Replace("CTRL", KeyExtractor.ControlKey).Replace("ALT", KeyExtractor.AlternateKey).Replace("SHIFT", KeyExtractor.ShiftKey).Replace("ENTER", "");
                // in the keyboard bindings files, we only have ENTER, but we see either Enter, Return or the kit's own "carriage return" (character 13)
                // In Xamarin, we get "Return". In Windows, the other binding adapter calls this "Enter".
                convertedDictionary.Add(newKey, binding.Value);
            }
            return convertedDictionary;
        }
    }
}
