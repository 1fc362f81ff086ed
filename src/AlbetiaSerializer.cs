using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System;
using System.IO;

namespace Albetia {
    public class AlbetiaSerializer {
        public const string EXTENTION = ".PDAT";

        /// <summary>
        /// Lets a file load only the types the saved caches hold: AlbetiaApplicationData saves a
        /// string, AlbetiaFetcherCache saves itself. A file naming any other type fails to load.
        /// </summary>
        private class CacheBinder : SerializationBinder {
            private static readonly Type[] ALLOWED = {
                typeof(AlbetiaFetcherCache), typeof(List<AlbetiaFetcherCacheValue>), typeof(AlbetiaFetcherCacheValue),
                typeof(AlbetiaWWWData), typeof(AlbetiaURL), typeof(Uri)
            };

            public override Type BindToType(string assemblyName, string typeName) {
                foreach (Type type in ALLOWED) {
                    if (type.FullName == typeName) {
                        return type;
                    }
                }

                throw new SerializationException("A cache file may not hold " + typeName);
            }
        }

        /// <summary>
        /// Null bytes write nothing and leave any existing file unchanged. FileMode.Create replaces
        /// an existing file.
        /// </summary>
        public static void SaveBytes(string path, Byte[] bytes) {
            if (bytes == null) {
                return;
            }

            FileStream fileStream = File.Open(path, FileMode.Create);

            try {
                BinaryWriter writer = new BinaryWriter(fileStream);
                writer.Write(bytes);
            }
            finally {
                fileStream.Close();
            }
        }

        /// <summary>
        /// Writes to persistentDataPath/fname.PDAT. The object is serialized before the file is
        /// replaced, so a failed serialization keeps the previous save. Any error is swallowed, so
        /// the caller gets no signal that the save failed.
        /// </summary>
        public static void Save(object obj, string fname) {
            FileStream stream = null;

            try {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                MemoryStream serialized = new MemoryStream();
                binaryFormatter.Serialize(serialized, obj);
                stream = File.Create(UnityEngine.Application.persistentDataPath + "/" + fname + EXTENTION);
                serialized.WriteTo(stream);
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
        /// Returns null when the file is missing, cannot be deserialized or names a type that the
        /// caches do not hold. Callers must cast the result.
        /// </summary>
        public static object Load(string fname) {
            object returnVal = null;
            FileStream stream = null;

            try {
                if (File.Exists(UnityEngine.Application.persistentDataPath + "/" + fname + EXTENTION)) {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Binder = new CacheBinder();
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
