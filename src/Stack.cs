/*
 * Last-in, first-out stack over a public ArrayList; popping an empty stack returns an empty string
 * instead of throwing.
 */
using System.Collections;
namespace JavascriptCompactor
{
    public class Stack
    {
        public ArrayList al = new ArrayList();
        public Stack() { }

        public void Push(object o)
        {
            al.Add(o);
        }
        public object Pop()
        {
            if (IsEmpty()) return string.Empty;
            object o = al[al.Count - 1];
            al.RemoveAt(al.Count - 1);
            return o;
        }
        public bool IsEmpty() => al.Count == 0;
    }
}
