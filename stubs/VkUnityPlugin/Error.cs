// Stand-in for the VK SDK plugin's Error (com.playGenesis.VkUnityPlugin): the "error" part of a VK API answer.
using System.Text.Json;

namespace com.playGenesis.VkUnityPlugin
{
    public class Error
    {
        /// <summary>VK's error code, empty when the answer holds no error.</summary>
        public string error_code = "";

        /// <summary>Reads an API answer; null when it is not a JSON object.</summary>
        public static Error Deserialize(string text)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text ?? ""))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        return null;
                    }
                    Error result = new Error();
                    JsonElement error, code;
                    if (document.RootElement.TryGetProperty("error", out error) && error.ValueKind == JsonValueKind.Object
                        && error.TryGetProperty("error_code", out code))
                    {
                        result.error_code = code.ValueKind == JsonValueKind.String ? code.GetString() : code.GetRawText();
                    }
                    return result;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
