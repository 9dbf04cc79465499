// Stand-in for Photon PUN classic (ExitGames.Client.Photon.Hashtable and ExitGames.Client.GUI.GizmoType).
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        public void Merge(Hashtable other)
        {
            if (other == null) return;
            foreach (KeyValuePair<object, object> pair in other)
            {
                base[pair.Key] = pair.Value;
            }
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", this.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}

namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
