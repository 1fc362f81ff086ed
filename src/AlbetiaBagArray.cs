using System;
using System.Collections.Generic;
using System.Text;

namespace Albetia
{
    /**
     * This data structure is similiar to a Vector / List, however,
     * it will retain it's indexing as indexes are removed. 
     * 
     * Addding yields O(1) complexity
     * Removing yieds O(1) complexity.
     */
    public class AlbetiaBagArray<T>
    {
        private T[] _ARRAY = null;
        private int elementCount = 0;
        private int arraySize = 0;
        private bool isUnshifted = false;

        public AlbetiaBagArray()
        {
            // Starts with 32 slots. IncreaseArraySize grows the array by 32 at a time, for example
            // 32, 64, 96.
            this._ARRAY = new T[32];
            this.elementCount = 0;
            this.arraySize = 32;
            this.isUnshifted = false;
        }

        /**
         * Fills in the gaps with new elements close together
         */
        private void ShiftElements()
        {
            if (elementCount == 0)
            {
                return;
            }

            for (int i = 0; i < arraySize; ++i)
            {
                // default(T) marks an empty slot. That is why AddElement refuses default values: a
                // stored null or 0 would look like a gap.
                if (EqualityComparer<T>.Default.Equals(_ARRAY[i], default(T)))
                {
                    for (int j = i + 1; j < arraySize; ++j)
                    {
                        if (!EqualityComparer<T>.Default.Equals(_ARRAY[j], default(T)))
                        {
                            _ARRAY[i] = _ARRAY[j];
                            _ARRAY[j] = default(T);
                            break;
                        }
                    }
                }
            }

            isUnshifted = false;
        }

        /**
         * Removes an element at a given index
         * 
         * @return T
         */
        public T RemoveElement(int index)
        {
            // An index outside the array returns default(T) instead of throwing.
            if (index >= arraySize || index < 0)
            {
                return default(T);
            }

            T t = _ARRAY[index];
            _ARRAY[index] = default(T);

            // Only removing a real element leaves a gap and lowers the count. Removing from an
            // empty slot changes nothing.
            if (EqualityComparer<T>.Default.Equals(t, default(T)) == false)
            {
                isUnshifted = true;
                elementCount--;
            }

            return t;
        }

        /**
        * Gets an element at a given index.
        * 
        * @return T
        */
        public T GetElement(int index)
        {
            if (index >= arraySize || index < 0)
            {
                return default(T);
            }

            // Gaps are closed before the read, so an index can point to a different element after
            // an earlier removal.
            if (isUnshifted)
            {
                ShiftElements();
            }

            return _ARRAY[index];
        }

        /**
         * Returns total elements - iteration value
         * 
         * @return the number of elements
         */
        public int Count
        {
            get { return elementCount; }
        }

        /**
         * Adds an element into the array.
         * Resizes the array if it reaches the maximum
         */
        public void AddElement(T item)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, default(T)))
            {
                // Dont add or expand if negative/null object is passed in. 
                return;
            }

            // if found gaps already shift all 
            // elements together before adding new element
            // or expanding array size
            if (isUnshifted)
            {
                // Compacting first guarantees that slot elementCount is the first free one, so the
                // new item lands right after the existing elements.
                ShiftElements();
            }

            // The array only grows when every slot is filled.
            if (elementCount >= arraySize)
            {
                IncreaseArraySize();
            }

            _ARRAY[elementCount] = item;
            elementCount++;
        }

        /**
         * Resizes and expands the array
         */
        private void IncreaseArraySize()
        {
            Array.Resize(ref _ARRAY, arraySize + 32);

            arraySize += 32;
        }

        /**
         * Prints all currently set elements
         */
        public override string ToString()
        {
            // Compacting first is needed because the loop reads only the first elementCount slots.
            if (isUnshifted)
            {
                ShiftElements();
            }

            StringBuilder builder = new StringBuilder();
            builder.Append("Bag Size: " + arraySize + " Elements: " + elementCount + " Data: [");

            for (int i = 0; i < elementCount; ++i)
            {
                builder.Append(_ARRAY[i] + ",");
            }

            builder.Append("]");
            return builder.ToString();
        }
    }
}
