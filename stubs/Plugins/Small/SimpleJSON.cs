// Stands in for SimpleJSON: a JSONNode over Newtonsoft.Json's JToken.
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JToken.Parse(aJSON));
        }
    }

    // A missing key gives a node that equals null, reads as a null string and as 0.
    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        bool IsNull
        {
            get { return token == null || token.Type == JTokenType.Null; }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JObject o = token as JObject;
                JToken t;
                return new JSONNode(o != null && o.TryGetValue(aKey, out t) ? t : null);
            }
        }

        public string Value
        {
            get
            {
                if (IsNull)
                {
                    return string.Empty;
                }
                JValue v = token as JValue;
                // An object or array reads as its JSON text here, while SimpleJSON's own object
                // and array nodes read as an empty Value.
                return v != null ? System.Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture) : token.ToString();
            }
        }

        public int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aIsNull = ReferenceEquals(a, null) || a.IsNull;
            JSONNode nb = b as JSONNode;
            bool bIsNull = b == null || (!ReferenceEquals(nb, null) && nb.IsNull);
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return !ReferenceEquals(nb, null) && JToken.DeepEquals(a.token, nb.token);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return IsNull ? 0 : token.ToString().GetHashCode();
        }
    }
}
