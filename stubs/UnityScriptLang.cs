// Stand-in for UnityScript.Lang (UnityScript's dynamic Array), which no registry serves: only the
// members that the scripts in src/ call.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array : IEnumerable
    {
        readonly List<object> items = new List<object>();

        public void Push(object item) => items.Add(item);

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
