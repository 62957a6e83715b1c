// Stand-in for the SimpleJSON parser (the library is not here).
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        JsonElement value;

        public static JSONNode Parse(string aJSON) => new JSONNode { value = JsonDocument.Parse(aJSON).RootElement };
    }
}
