using System;

namespace Assets.Scripts.Helper
{
    /// <summary>
    /// Stack over an array of fixed capacity, so pooling allocates nothing after it is made.
    /// </summary>
    public class ArrayStack<T>
    {
        readonly T[] items;

        public ArrayStack(int capacity)
        {
            items = new T[capacity];
        }

        public int Count { get; private set; }

        public void Push(T item)
        {
            if (Count == items.Length)
                throw new InvalidOperationException("stack is full");
            items[Count++] = item;
        }

        public T Pop()
        {
            if (Count == 0)
                throw new InvalidOperationException("stack is empty");
            var item = items[--Count];
            items[Count] = default(T);
            return item;
        }
    }
}
