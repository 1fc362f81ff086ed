/*
 * Wraps a parsed Uri and gives it a 32-bit MurmurHash2 of its UTF-8 text, which Compare uses to
 * test two URLs for equality. The hash is computed on the first read of Hash and kept in a
 * serialized field.
 */
using System;
using System.Text;
using UnityEngine;

namespace Albetia
{
	[Serializable]
    public class AlbetiaURL
	{
        [SerializeField]
        private Uri _URL;

        [SerializeField]
        private uint _HASH = 0;

         /// <summary>
         /// Multiplier and shift that MurmurHash2 uses to mix each block and the final value.
         /// </summary>
         private const uint m = 0x5bd1e995;
         private const int r = 24;

        public AlbetiaURL(string  url)
        {
            _URL = new Uri (url);
        }

        /// <summary>
        /// Equal hashes count as equal URLs, so two different URLs that collide compare equal;
        /// other must not be null.
        /// </summary>
        public bool Compare(AlbetiaURL other)
        {
            return other.Hash == Hash;
        }

        public string Url
        {
            get
            {
                return _URL.ToString();
            }
        }

        public Uri Uri
        {
            get
            {
                return _URL;
            }
        }

		public uint Hash
		{
			get
			{
				if (_HASH == 0)
				{
					_HASH = MurmurHash2(Encoding.UTF8.GetBytes (Url), 0xC58F1A7B);
				}

				return _HASH;
			}
		}
			
        // Murmur Hash implementation
        private uint MurmurHash2(byte[] data, uint seed)
        {
            int dataSize = data.Length;
            
            if (dataSize == 0)
            {
                return 0;
            }
            
            // The seed is combined with the length, so inputs that differ only in length start
            // from different states.
            uint hash = seed ^ (uint)dataSize;
            
            int count = 0;
            
            // Mixes four bytes at a time, read in the platform's byte order by BitConverter. For a
            // 10-byte URL, two blocks run and the last 2 bytes go to the switch.
            while (dataSize >= 4)
            {
                uint block = BitConverter.ToUInt32(data, count);
                
                block *= m;
                block ^= block >> r;
                block *= m;
                
                hash *= m;
                hash ^= block;
                
                count = count + 4;
                dataSize = dataSize - 4;
            }
            
            switch (dataSize)
            {
                case 3:
                    hash ^= BitConverter.ToUInt16(data, count);
                    hash ^= (uint)data[count + 2] << 16;
                    hash *= m;
                    break;
                    
                case 2:
                    hash ^= BitConverter.ToUInt16(data, count);
                    hash *= m;
                    break;
                    
                case 1:
                    hash ^= data[count];
                    hash *= m;
                    break;
            }
            
            // Final mixing so that the last bytes affect every bit of the result.
            hash ^= hash >> 13;
            hash *= m;
            hash ^= hash >> 15;
            
            return hash;
        }
			
		public override string ToString()
		{
            return string.Format("URL: {0}, URLHash: {1}", Url, Hash);
		}
    }   
}
