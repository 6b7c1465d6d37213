using System;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// A string held by reference, so lists of texts can be edited in place.
    /// </summary>
    [Serializable]
    public class StringObj
    {
        public string s;

        public StringObj(string s)
        {
            this.s = s;
        }

        public override string ToString() => s;
    }
}
