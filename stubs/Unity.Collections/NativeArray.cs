// Stand-in for Unity.Collections.NativeArray<T> and Allocator (Unity engine): a typed view over a byte buffer (a texture's pixels write through).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private byte[] _buffer;
        private int _length;

        // A view over the first length * sizeof(T) bytes of buffer, shared with its owner (e.g. a Texture2D).
        internal NativeArray(byte[] buffer)
        {
            _buffer = buffer;
            _length = buffer.Length / Unsafe.SizeOf<T>();
        }

        /// <summary>
        /// The allocator argument is ignored in this stub, so Invalid and None give a working
        /// array, whereas Unity throws an ArgumentException for either.
        /// </summary>
        public NativeArray(int length, Allocator allocator)
        {
            _buffer = new byte[length * Unsafe.SizeOf<T>()];
            _length = length;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            _buffer = MemoryMarshal.AsBytes(array.AsSpan()).ToArray();
            _length = array.Length;
        }

        public int Length
        {
            get { return _length; }
        }

        public bool IsCreated
        {
            get { return _buffer != null; }
        }

        public T this[int index]
        {
            get { return Span[index]; }
            set { Span[index] = value; }
        }

        private Span<T> Span
        {
            get
            {
                if (_buffer == null)
                {
                    throw new ObjectDisposedException("NativeArray");
                }
                return MemoryMarshal.Cast<byte, T>(_buffer.AsSpan(0, _length * Unsafe.SizeOf<T>()));
            }
        }

        public T[] ToArray()
        {
            return Span.ToArray();
        }

        public void CopyFrom(T[] array)
        {
            if (array.Length != _length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            array.AsSpan().CopyTo(Span);
        }

        public void CopyFrom(NativeArray<T> array)
        {
            CopyFrom(array.ToArray());
        }

        public void CopyTo(T[] array)
        {
            // A destination array longer than Length is accepted here, and only its first Length
            // items are written; Unity throws when the two lengths differ.
            Span.CopyTo(array);
        }

        public void Dispose()
        {
            _buffer = null;
            _length = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _length; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
