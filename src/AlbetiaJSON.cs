/*
 * Wraps a document, given as JSON text or as BSON bytes, in an AlbetiaJSONValue kept in _VALUE,
 * and forwards lookups to it. Text goes through SimpleJSON and bytes through SimpleBSON. A failed
 * or empty load is stored as a null-value wrapper, so a synchronously built instance always has a
 * wrapper to look things up in. The constructors that take a callback run the same parsing as a
 * job on ThreadPool.Instance. Because _VALUE is assigned only inside that job, Current, GetNode
 * and the indexers must wait for the finished callback.
 */
using UnityEngine;
using SimpleJSON;
using SimpleBSONParser;

namespace Albetia
{
    public class AlbetiaJSON
    {
        /// <summary>
        /// Holds a wrapper from either the JSON family or the BSON family. A constructor sets it
        /// once and nothing replaces it afterwards.
        /// </summary>
        private AlbetiaJSONValue _VALUE;

        public AlbetiaJSON()
        {
            _VALUE = new JSONValueNull(null);
        }

        public AlbetiaJSON(string json)
        {
            JSONNode node = JSON.Parse(json);

            if (node == null)
            {
                _VALUE = new JSONValueNull(node);
                return;
            }

            _VALUE = new JSONValueFull(node);
        }

        /// <summary>
        /// The finished delegate receives this same instance. It is passed to EnqueueJob as a
        /// separate delegate from the parsing job.
        /// </summary>
        public AlbetiaJSON(string json, System.Action<AlbetiaJSON> finished)
        {
            ThreadPool.Instance.EnqueueJob(() =>
            {
                JSONNode node = JSON.Parse(json);

                if (node == null)
                {
                    _VALUE = new JSONValueNull(node);
                    return;
                }

                _VALUE = new JSONValueFull(node);
            },
            () =>
            {
                finished.Invoke(this);
            });
        }

        public AlbetiaJSON(byte[] binaryJSON)
        {
            BSONObject bson = SimpleBSON.Load(binaryJSON);

            if (bson == null || bson.isNone)
            {
                _VALUE = new BSONValueNull(bson);
                return;
            }

            _VALUE = new BSONValueFull(bson);
        }

        public AlbetiaJSON(byte[] binaryJSON, System.Action finished)
        {
            ThreadPool.Instance.EnqueueJob(() =>
            {
                BSONObject bson = SimpleBSON.Load(binaryJSON);

                if (bson == null || bson.isNone)
                {
                    _VALUE = new BSONValueNull(bson);
                    return;
                }

                _VALUE = new BSONValueFull(bson);
            },
            finished);
        }

        public AlbetiaJSONValue Current
        {
            get
            {
                return _VALUE;
            }
        }

        public AlbetiaJSONValue GetNode(string node)
        {
            return _VALUE.GetNode(node);
        }

        public AlbetiaJSONValue GetNode(int index)
        {
            return _VALUE.GetNode(index);
        }

        public AlbetiaJSONValue this[int index]
        {
            get
            {
                return GetNode(index);
            }
        }

        public AlbetiaJSONValue this[string node]
        {
            get
            {
                return GetNode(node);
            }
        }
    }
}
