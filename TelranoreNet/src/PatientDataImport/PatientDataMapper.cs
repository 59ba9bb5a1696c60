/*
 * Sends patient data to a model on Amazon Bedrock, using the Anthropic Messages request format,
 * and turns the reply into field mappings or narrative text. CreateFieldMappings builds a prompt
 * from either the extracted form fields or a transcription, adds the serialized target fields and
 * fixed output rules, then parses the model's text as a JSON array. GenerateNarrative puts
 * key-value pairs into a prompt and returns the model's text as is. Both methods use the one
 * client made in the constructor and read the model id, token limit, temperature and prompt
 * suffixes from Globals.Settings.General.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Amazon;
using Amazon.BedrockRuntime;
using Amazon.BedrockRuntime.Model;
using Amazon.Runtime;
using Newtonsoft.Json;

namespace Telranor.eNet.PatientDataImport
{
    public class PatientDataMapper : IPatientDataMapper
    {
        /// <summary>
        /// Made once per mapper and shared by both methods; its credentials and region are fixed
        /// for the mapper's lifetime.
        /// </summary>
        private readonly AmazonBedrockRuntimeClient _client;

        public PatientDataMapper(AWSCredentials credentials, RegionEndpoint regionEndpoint)
        {
            _client = new AmazonBedrockRuntimeClient(credentials, regionEndpoint);
        }

        public async Task<List<FieldMapping>> CreateFieldMappings(ExtractedData extractedData, List<TargetField> targetFields)
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None // Ensure no blank space/formatting is added
            };

            var targetFieldsJson = JsonConvert.SerializeObject(targetFields, jsonSerializerSettings);
            string prompt = string.Empty;
            // Form fields win: when both form fields and a transcription exist, only the form
            // fields reach the prompt. An empty FormFields list falls through to the transcription
            // check.
            if (extractedData.FormFields?.Any() == true)
            {
                var extractedFieldsJson = JsonConvert.SerializeObject(extractedData.FormFields, jsonSerializerSettings);
                prompt = $"\r\nGiven these extracted form fields from a document:\r\n{extractedFieldsJson}\r\n";
            }
            else if (!string.IsNullOrEmpty(extractedData.Transcription?.Text))
            {
                prompt = $"\r\nGiven this transcribed text from an audio file:\r\n{extractedData.Transcription.Text}\r\n";
            }
            else
            {
                // Return an empty list if neither Transcription.Text nor FormFields are provided
                return new List<FieldMapping>();
            }

            prompt += $"\r\nPlease map these to the following target fields:\r\n{targetFieldsJson}\r\n" +
                "\r\nRules:\r\n" +
                "- return only valid JSON array of objects with the following structure:\r\n" +
                "[\r\n" +
                "  {\r\n" +
                "    \"FieldName\": \"name of target field\",\r\n" +
                "    \"FieldValue\": \"value of target field determined from extracted field\",\r\n" +
                "  }\r\n" +
                "]\r\n" +
                "- if a targetField has AllowedValues, map the extracted value to one of the allowed values if a reasonable match is found.\r\n" +
                "- if a field value cannot be determined, do not include it in the output.\r\n" +
                "- return ONLY raw JSON array with no additional text or explanation. The response must start with '[' and end with ']'.\r\n";
            // The configured prompt is appended after the built-in rules, so settings can add
            // instructions but cannot remove those rules.
            prompt += Globals.Settings.General.AiFieldMappingPrompt;

            // A single user message with no system prompt; max_tokens and temperature come from
            // settings on every call.
            var requestBody = JsonConvert.SerializeObject(new
            {
                anthropic_version = "bedrock-2023-05-31",
                messages = new[]
                {
                    new {
                        role = "user",
                        content = prompt,
                    }
                },
                max_tokens = Globals.Settings.General.AiMaxResponseTokenCount,
                temperature = Globals.Settings.General.AiTemperature
            });

            // The stream holding the request body is disposed when this block ends, after the
            // awaited call has finished with it.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(requestBody)))
            {
                var request = new InvokeModelRequest
                {
                    ModelId = Globals.Settings.General.AiModel,
                    Body = stream,
                    ContentType = "application/json",
                    Accept = "application/json"
                };

                var response = await _client.InvokeModelAsync(request);
                // The reply body is read fully into bytes and decoded as UTF-8. If it is not valid
                // JSON, the JsonException here propagates, because only the later parse is wrapped
                // in try. Errors from InvokeModelAsync propagate as well.
                var responseBody = JsonConvert.DeserializeObject<ClaudeResponse>(Encoding.UTF8.GetString(response.Body.ToArray()));

                // Only the first content block's text is used; any further blocks are ignored.
                var result = responseBody?.Content?.FirstOrDefault()?.Text;
                if (string.IsNullOrEmpty(result))
                {
                    // Return empty list if no response content
                    return new List<FieldMapping>();
                }

                try
                {
                    var fieldMappings = JsonConvert.DeserializeObject<List<FieldMapping>>(result);
                    return fieldMappings ?? new List<FieldMapping>();
                }
                catch (JsonException)
                {
                    // If parsing fails, return empty list
                    return new List<FieldMapping>();
                }
            }
        }

        /// <summary>
        /// Maps only the content blocks of the model reply; all other response properties are
        /// ignored during deserialization.
        /// </summary>
        private class ClaudeResponse
        {
            [JsonProperty("content")]
            public List<ClaudeContent> Content { get; set; }
        }

        private class ClaudeContent
        {
            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("text")]
            public string Text { get; set; }
        }

        /// <summary>
        /// Returns the model's first text block, or an empty string when the reply has no content.
        /// Service and deserialization errors are not caught here.
        /// </summary>
        public async Task<string> GenerateNarrative(Dictionary<string, string> keyValuePairs)
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None // Ensure no blank space/formatting is added
            };

            string keyValuesJson = JsonConvert.SerializeObject(keyValuePairs, jsonSerializerSettings);
            // The keys and values go in as one compact JSON object. All narrative instructions
            // come from the AiNarrativePrompt setting.
            string prompt = $"Using the following key-value pairs: \r\n{keyValuesJson}\r\n" + Globals.Settings.General.AiNarrativePrompt;

            var requestBody = JsonConvert.SerializeObject(new
            {
                anthropic_version = "bedrock-2023-05-31",
                messages = new[]
                {
                    new {
                        role = "user",
                        content = prompt,
                    }
                },
                max_tokens = Globals.Settings.General.AiMaxResponseTokenCount,
                temperature = Globals.Settings.General.AiTemperature
            });

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(requestBody)))
            {
                var request = new InvokeModelRequest
                {
                    ModelId = Globals.Settings.General.AiModel,
                    Body = stream,
                    ContentType = "application/json",
                    Accept = "application/json"
                };

                var response = await _client.InvokeModelAsync(request);
                var responseBody = JsonConvert.DeserializeObject<ClaudeResponse>(Encoding.UTF8.GetString(response.Body.ToArray()));

                // The text is returned unparsed, so whatever format the configured prompt asks for
                // reaches the caller unchanged.
                return responseBody?.Content?.FirstOrDefault()?.Text ?? string.Empty;
            }
        }
    }
}
