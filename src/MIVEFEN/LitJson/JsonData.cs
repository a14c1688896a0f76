/*
 * Wraps an untyped value. JsonMapper fills it from parsed JSON and writes it by unwrapping Value,
 * so ToString gives JSON text.
 */
namespace MIVEFEN.LitJson
{
    public class JsonData
    {
        public object Value { get; private set; }

        public JsonData(object value)
        {
            Value = value;
        }

        public string ToJson()
        {
            return JsonMapper.ToJson(Value);
        }

        public override string ToString()
        {
            return ToJson();
        }
    }
}
