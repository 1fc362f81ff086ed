using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO;

namespace Albetia {
    public class AlbetiaSerializer {
        public const string EXTENTION = ".PDAT";

        /// <summary>
        /// Null bytes write nothing and leave any existing file unchanged. FileMode.Create replaces
        /// an existing file.
        /// </summary>
        public static void SaveBytes(string path, Byte[] bytes) {
            if (bytes == null) {
                return;
            }

            FileStream FileStream = File.Open(path, FileMode.Create);

            BinaryWriter writer = new BinaryWriter(FileStream);
            writer.Write(bytes);
            FileStream.Close();
        }

        /// <summary>
        /// Writes to persistentDataPath/fname.PDAT. Any error is swallowed, so the caller gets no
        /// signal that the save failed.
        /// </summary>
        public static void Save(object obj, string fname) {
            FileStream stream = null;

            try {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                stream = File.Create(UnityEngine.Application.persistentDataPath + "/" + fname + EXTENTION);
                binaryFormatter.Serialize(stream, obj);
            }
            catch (Exception) {
                // do nothing
            }
            finally {
                if (stream != null) {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be deserialized. Callers must cast the
        /// result.
        /// </summary>
        public static object Load(string fname) {
            object returnVal = null;
            FileStream stream = null;

            try {
                if (File.Exists(UnityEngine.Application.persistentDataPath + "/" + fname + EXTENTION)) {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    stream = File.Open(UnityEngine.Application.persistentDataPath + "/" + fname + EXTENTION, FileMode.Open);
                    returnVal = binaryFormatter.Deserialize(stream);
                }
            }
            catch (Exception) {
                returnVal = null;
            }
            finally {
                if (stream != null) {
                    stream.Close();
                    stream.Dispose();
                }
            }

            return returnVal;
        }
    }
}
