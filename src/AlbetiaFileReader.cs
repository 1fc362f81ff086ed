using System.IO;
using System.Text;
using System;
using UnityEngine;

namespace Albetia
{
    /// <summary>
    /// This is a deprecated class for loading local files. Android and IOS do not support it.
    /// NO LONGER USED. DO NOT USE IT
    /// </summary>
    public class AlbetiaFileReader
    {
        /// <summary>
        /// Loads a file from a specified filename
        /// NO LONGER USED DO NOT USE IT
        /// </summary>
        /// <param name="fileName">full filepath relative to root, eg. .Applications/Manifest.json</param>
        /// <returns>JSON compatible string if success, empty if failure</returns>
        public static string LoadFile(string fileName)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                string line;
                StreamReader theReader = new StreamReader(fileName, Encoding.Default);
                using (theReader)
                {
                    // The final ReadLine returns null, and appending null adds nothing. Line
                    // breaks are dropped, so lines are joined with no separator.
                    do
                    {
                        line = theReader.ReadLine();
                        sb.Append(line);
                    }
                    while (line != null);
                    theReader.Close();

                    return sb.ToString();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}\n", e.Message);
            }

            return sb.ToString();
        }
    }
}
