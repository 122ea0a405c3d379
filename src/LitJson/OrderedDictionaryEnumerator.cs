/*
 * Adapts a generic enumerator over string-keyed JsonData pairs to the non-generic
 * IDictionaryEnumerator interface, so the pairs can be walked in the wrapped enumerator's order as
 * DictionaryEntry values. Every property reads the wrapped enumerator's current pair, and MoveNext
 * and Reset pass straight through.
 */
using System.Collections;
using System.Collections.Generic;

namespace LitJson {
    internal class OrderedDictionaryEnumerator : IEnumerator,
        IDictionaryEnumerator {

        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;


        public object Current {
            get { return Entry; }
        }

        /// <summary>
        /// A new DictionaryEntry is built on each read, and Current returns it boxed.
        /// </summary>
        public DictionaryEntry Entry {
            get {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key {
            get { return list_enumerator.Current.Key; }
        }

        public object Value {
            get { return list_enumerator.Current.Value; }
        }


        public OrderedDictionaryEnumerator (
            IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }


        public bool MoveNext ()
        {
            return list_enumerator.MoveNext ();
        }

        public void Reset ()
        {
            list_enumerator.Reset ();
        }
    }
}
