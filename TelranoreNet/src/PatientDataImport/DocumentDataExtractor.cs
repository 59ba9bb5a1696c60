/*
 * Sends a local document to Amazon Textract for FORMS analysis, plus any caller-supplied queries,
 * and turns the returned blocks into ExtractedData form fields and query answers. Extract checks
 * the path and picks a route. Small image files (png, jpg, jpeg, tif, tiff, up to 10 MiB) go
 * inline to a synchronous AnalyzeDocument call. Everything else is uploaded to S3 and run as an
 * asynchronous analysis job, which is polled until done and then read page by page. Both routes
 * end in BuildImportResultFromBlocks, which indexes blocks by Id and follows CHILD, VALUE and
 * ANSWER relationships. The Textract and S3 clients are built once in the constructor and shared
 * by every call.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.Textract;
using Amazon.Textract.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Telranor.eNet.PatientDataImport
{
    public class DocumentDataExtractor : IDocumentDataExtractor
    {
        /// <summary>
        /// Both clients are created in the constructor and reused for every extraction; neither is
        /// disposed by this class.
        /// </summary>
        private IAmazonTextract _textract;
        private IAmazonS3 _s3;

        /// <summary>
        /// Upper bound for the polling loop in ExtractDataFromFileViaS3. It is checked before each
        /// poll, so a job can run up to one poll interval past it before the TimeoutException is
        /// thrown.
        /// </summary>
        private const int MAX_COMPLETION_WAIT_MINUTES = 15;

        /// <summary>
        /// Bucket that receives the temporary uploads under temp/{guid}/. Each object is deleted in
        /// the finally block once analysis ends.
        /// </summary>
        private string _bucketName = "gd-textract";

        /// <summary>
        /// Both clients use the same credentials and region, so the Textract job reads the uploaded
        /// object through that region's endpoint.
        /// </summary>
        public DocumentDataExtractor(AWSCredentials credentials, Amazon.RegionEndpoint regionEndpoint)
        {
            _textract = new AmazonTextractClient(credentials, regionEndpoint);
            _s3 = new AmazonS3Client(credentials, regionEndpoint);
        }

        /// <summary>
        /// Throws ArgumentException for a null or blank path and FileNotFoundException for a
        /// missing file. Queries may be null or empty, in which case only FORMS analysis runs.
        /// </summary>
        public async Task<ExtractedData> Extract(string filePath, List<TextractQuery> queries)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("File path must be provided.", nameof(filePath));

            if (!File.Exists(filePath))
                throw new FileNotFoundException("File not found.", filePath);

            // Determine whether this is an image file and suitable for synchronous Textract
            var extension = Path.GetExtension(filePath)?.ToLowerInvariant();
            var fileInfo = new FileInfo(filePath);

            // Lower-casing makes the extension test case-insensitive. Example: "scan.JPG" of 3 MB
            // gives ".jpg" and 3,145,728 ≤ 10,485,760 bytes, so it takes the inline route. A 12 MB
            // PNG or any PDF goes through S3 instead.
            if ((extension == ".png" || extension == ".jpg" || extension == ".jpeg" || extension == ".tif" || extension == ".tiff") && fileInfo.Length <= 10 * 1024 * 1024)
            {
                return await ExtractDataFromImage(filePath, queries);
            }
            else
            {
                return await ExtractDataFromFileViaS3(filePath, queries);
            }
        }


        /// <summary>
        /// Loads the whole file into memory and sends it inline in a single AnalyzeDocument
        /// request. That call returns all blocks at once, so no paging is needed here.
        /// </summary>
        private async Task<ExtractedData> ExtractDataFromImage(string imagePath, List<TextractQuery> queries)
        {
            // Read entire file into memory, we need the bytes so we can build the MemoryStream, which the document from the request builds
            // from. Kind of redundant but fine.
            byte[] bytes;
            using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The buffer is sized from the file length at open time, and the stream is closed
                // before the request is built.
                bytes = new byte[fileStream.Length];
                await fileStream.ReadAsync(bytes, 0, (int)fileStream.Length);
            }

            using (var ms = new MemoryStream(bytes))
            {
                var featureTypes = new List<string> { FeatureType.FORMS };

                var request = new AnalyzeDocumentRequest
                {
                    Document = new Amazon.Textract.Model.Document { Bytes = ms },
                    FeatureTypes = featureTypes
                };

                if (queries != null && queries.Count > 0)
                {
                    // The list was already assigned to request.FeatureTypes, so adding QUERIES
                    // here still reaches the request because both refer to the same list object.
                    featureTypes.Add(FeatureType.QUERIES);
                    // Each TextractQuery maps to one Query. The alias is echoed back on the QUERY
                    // block and copied into QueryAnswer.Alias.
                    request.QueriesConfig = new QueriesConfig
                    {
                        Queries = queries.Select(q => new Amazon.Textract.Model.Query
                        {
                            Text = q.Text,
                            Alias = q.Alias
                        }).ToList()
                    };
                }

                var response = await _textract.AnalyzeDocumentAsync(request);

                // The MemoryStream must stay open until the awaited call returns, which is why the
                // parsing happens inside the using block.
                return BuildImportResultFromBlocks(response.Blocks);
            }
        }

        /// <summary>
        /// Builds a structured import payload from a set of Textract blocks.
        /// </summary>
        /// <param name="blocks">The blocks returned by Textract.</param>
        /// <returns>An ExtractedData instance containing form field key-value pairs and query (question-answer) pairs.</returns>
        /// <remarks>
        /// This method inspects Textract blocks and:
        /// <list type="bullet">
        /// <item><description>Extracts form field KEY_VALUE_SET blocks and composes a key/value pair from the key and linked value blocks.</description></item>
        /// <item><description>Extracts native query answers by locating QUERY and QUERY_RESULT blocks, mapping answers back to their query text, page, alias and confidence.</description></item>
        /// <item><description>Determines PageCount by looking at block.Page values.</description></item>
        /// </list>
        /// The helper logic resolves child/value relationships to produce readable labels and answers, and deduplicates repeated value references.
        /// The returned ExtractedData object contains FormFields and QueryAnswers which can be consumed by the UI or export pipeline.</remarks>
        private ExtractedData BuildImportResultFromBlocks(List<Block> blocks)
        {
            // The lists are created before the empty check, so callers get empty lists rather than
            // null even when Textract returns nothing.
            var result = new ExtractedData
            {
                FormFields = new List<ExtractedData.FormField>(),
                QueryAnswers = new List<ExtractedData.QueryAnswer>()
            };

            // No blocks gives PageCount 0. Blocks that carry no page numbers give 1 at the next
            // step.
            if (blocks == null || blocks.Count == 0)
            {
                result.PageCount = 0;
                return result;
            }

            // Blocks without an Id are left out. A duplicate Id would make ToDictionary throw
            // ArgumentException.
            var blockById = blocks.Where(b => !string.IsNullOrEmpty(b.Id)).ToDictionary(b => b.Id, b => b);

            // Determine page count from blocks
            var pages = blocks.Where(b => b.Page != null).Select(b => b.Page.Value).ToList();
            // PageCount is the highest page number, not the number of distinct pages. Example:
            // pages 1, 1, 2, 3 give 3.
            result.PageCount = pages.Count > 0 ? pages.Max() : 1;

            // Helper to extract text from child relationships
            Func<Block, string> getTextForBlock = block =>
            {
                // Joins the text of WORD and LINE children in the order of their Ids. Child Ids
                // missing from blockById and children of other types are skipped. Example: WORD
                // "Date", WORD "of", WORD "Birth" gives "Date of Birth".
                if (block == null || block.Relationships == null) return string.Empty;
                var parts = new List<string>();
                foreach (var rel in block.Relationships)
                {
                    if (string.Equals(rel.Type, "CHILD", StringComparison.OrdinalIgnoreCase) && rel.Ids != null)
                    {
                        foreach (var id in rel.Ids)
                        {
                            if (blockById.TryGetValue(id, out var child))
                            {
                                if (string.Equals(child.BlockType, "WORD", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(child.Text))
                                {
                                    parts.Add(child.Text);
                                }
                                else if (string.Equals(child.BlockType, "LINE", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(child.Text))
                                {
                                    parts.Add(child.Text);
                                }
                            }
                        }
                    }
                }
                return string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
            };

            // Helper to examine a VALUE block and any SELECTION_ELEMENT children for boolean indication
            Func<Block, Tuple<string, bool?, float?>> getValueText = (valueBlock) =>
            {
                // Returns (text, selection state, confidence) for a VALUE block. The confidence is
                // the value block's own, not its children's.
                var parts = new List<string>();
                bool? selection = null;
                // The null-conditional read happens before the null check, so a null block yields
                // a null confidence instead of throwing.
                float? conf = valueBlock?.Confidence;

                if (valueBlock == null || valueBlock.Relationships == null)
                    return Tuple.Create(string.Empty, selection, conf);

                foreach (var rel in valueBlock.Relationships)
                {
                    if (string.Equals(rel.Type, "CHILD", StringComparison.OrdinalIgnoreCase) && rel.Ids != null)
                    {
                        foreach (var id in rel.Ids)
                        {
                            if (blockById.TryGetValue(id, out var child))
                            {
                                if (string.Equals(child.BlockType, "WORD", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(child.Text))
                                {
                                    parts.Add(child.Text);
                                }
                                else if (string.Equals(child.BlockType, "LINE", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(child.Text))
                                {
                                    parts.Add(child.Text);
                                }
                                else if (string.Equals(child.BlockType, "SELECTION_ELEMENT", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Selection element can be SELECTED or NOT_SELECTED
                                    if (string.Equals(child.SelectionStatus, "SELECTED", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Once any SELECTED child is seen the result stays true,
                                        // and later NOT_SELECTED children cannot reset it.
                                        // Example: NOT_SELECTED then SELECTED gives false, then
                                        // true. A block with no selection children leaves null.
                                        selection = true;
                                    }
                                    else
                                    {
                                        // Only set false if we haven't seen a selected one
                                        if (!selection.HasValue)
                                            selection = false;
                                    }
                                }
                            }
                        }
                    }
                }

                return Tuple.Create(string.Join(" ", parts.Where(s => !string.IsNullOrWhiteSpace(s))).Trim(), selection, conf);
            };

            
            // These casts succeed because the properties hold the List<T> instances created at the
            // top, so adding to them fills the result directly.
            var keyValuePairs = (List<ExtractedData.FormField>)result.FormFields;
            var queryAnswers = (List<ExtractedData.QueryAnswer>)result.QueryAnswers;

            // Only KEY entities start a form field. VALUE blocks are reached afterwards through
            // each key's VALUE relationships.
            var keyBlocks = blocks
                .Where(b => string.Equals(b.BlockType, "KEY_VALUE_SET", StringComparison.OrdinalIgnoreCase) && b.EntityTypes != null && b.EntityTypes.Contains("KEY"))
                .ToList();

            foreach (var keyBlock in keyBlocks)
            {
                // Keys with no WORD or LINE text are skipped, so an unlabeled checkbox produces no
                // FormField.
                var keyText = getTextForBlock(keyBlock)?.Trim();
                if (string.IsNullOrEmpty(keyText))
                    continue;

                int page = keyBlock.Page ?? 1;

                // Distinct ensures that a value Id listed twice, in one relationship or across
                // several, contributes its text only once.
                var valueIds = keyBlock.Relationships?.Where(r => string.Equals(r.Type, "VALUE", StringComparison.OrdinalIgnoreCase) && r.Ids != null)
                                                .SelectMany(r => r.Ids).Distinct().ToList();

                var valueParts = new List<string>();
                bool? combinedChecked = null;
                var confidences = new List<float>();

                if (valueIds != null)
                {
                    foreach (var valueId in valueIds)
                    {
                        // Value Ids with no matching block are ignored rather than raising an
                        // error.
                        if (!blockById.TryGetValue(valueId, out var valueBlock))
                            continue;

                        var tuple = getValueText(valueBlock);
                        string vText = tuple.Item1;
                        bool? sel = tuple.Item2;
                        float? conf = tuple.Item3;

                        if (!string.IsNullOrWhiteSpace(vText))
                            valueParts.Add(vText);

                        // Combines several value blocks by the same rule as getValueText: any true
                        // wins, and false is kept only while nothing is set.
                        if (sel.HasValue)
                        {
                            // If any selected -> true, else keep false
                            if (sel.Value)
                                combinedChecked = true;
                            else if (!combinedChecked.HasValue)
                                combinedChecked = false;
                        }

                        if (conf.HasValue)
                            confidences.Add(conf.Value);
                    }
                }

                // Example: value blocks "12" and "Main St" give "12 Main St".
                var valueText = string.Join(" ", valueParts.Where(t => !string.IsNullOrWhiteSpace(t))).Trim();

                // Aggregate confidence if available - no range enforcement here
                if (confidences.Count > 0)
                {
                    var avgConf = confidences.Average();
                }
                // Every key with text adds exactly one FormField, even when its value text is
                // empty.
                keyValuePairs.Add(new ExtractedData.FormField { Key = keyText, Value = valueText });


            }

            // Native query handling
            var natives = new List<Block>();
            foreach (var b in blocks.Where(x => string.Equals(x.BlockType, "QUERY", StringComparison.OrdinalIgnoreCase)))
            {
                natives.Add(b);
            }

            // When QUERY blocks exist, answers are found starting from each query. Otherwise the
            // else branch starts from each QUERY_RESULT.
            if (natives.Count > 0)
            {
                foreach (var queryBlock in natives)
                {
                    int queryPage = queryBlock.Page ?? 1;
                    string qText = queryBlock.Query?.Text;
                    string qAlias = queryBlock.Query?.Alias;

                    // Find any answer IDs that the query block points to
                    var answerIds = queryBlock.Relationships?.Where(r => string.Equals(r.Type, "ANSWER", StringComparison.OrdinalIgnoreCase) && r.Ids != null)
                                                .SelectMany(r => r.Ids).Distinct().ToList();
                    // The alternate search scans all blocks for QUERY_RESULT entries whose
                    // relationships, of any type, list this query's Id.
                    if (answerIds == null || answerIds.Count == 0)
                    {
                        // Alternate: find QUERY_RESULT blocks that include this query id
                        answerIds = blocks.Where(b => string.Equals(b.BlockType, "QUERY_RESULT", StringComparison.OrdinalIgnoreCase) && b.Relationships != null && b.Relationships.Any(r => r.Ids != null && r.Ids.Contains(queryBlock.Id))).Select(b => b.Id).Distinct().ToList();
                    }

                    if (answerIds != null)
                    {
                        foreach (var aid in answerIds)
                        {
                            // Each resolvable answer Id adds one QueryAnswer, so a query can give
                            // several answers or none. The page comes from the query block, and
                            // the answer text and confidence come from the answer block.
                            if (!blockById.TryGetValue(aid, out var ansBlock))
                                continue;

                            queryAnswers.Add(new ExtractedData.QueryAnswer
                            {
                                PageNumber = queryPage,
                                QueryText = qText,
                                Alias = qAlias,
                                Answer = ansBlock.Text,
                                Confidence = ansBlock.Confidence
                            });
                        }

                    }
                }
            }
            else
            {
                // Fallback: look for QUERY_RESULT blocks that stand alone and try to find corresponding QUERY child/parent relationships
                foreach (var qr in blocks.Where(b => string.Equals(b.BlockType, "QUERY_RESULT", StringComparison.OrdinalIgnoreCase)))
                {
                    // Every QUERY_RESULT adds one QueryAnswer. QueryText and Alias stay null
                    // unless a related QUERY block is found below.
                    int queryPage = qr.Page ?? 1;
                    string text = qr.Text;
                    string qText = null;
                    string alias = null;

                    if (qr.Relationships != null)
                    {
                        // Any relationship type is searched, and the first Id that resolves to a
                        // QUERY block with Query data wins.
                        foreach (var candidateId in qr.Relationships.Where(r => r.Ids != null).SelectMany(r => r.Ids))
                        {
                            if (blockById.TryGetValue(candidateId, out var candidate) && string.Equals(candidate.BlockType, "QUERY", StringComparison.OrdinalIgnoreCase) && candidate.Query != null)
                            {
                                qText = candidate.Query.Text;
                                alias = candidate.Query.Alias;
                                // The query's page takes precedence; the result's own page, or 1,
                                // is kept only when the query has none.
                                queryPage = candidate.Page ?? queryPage;
                                break;
                            }
                        }
                    }

                    queryAnswers.Add(new ExtractedData.QueryAnswer
                    {
                        PageNumber = queryPage,
                        QueryText = qText,
                        Alias = alias,
                        Answer = text,
                        Confidence = qr.Confidence
                    });
                }
            }

            return result;
        }

        private async Task<ExtractedData> ExtractDataFromFileViaS3(string filePath, List<TextractQuery> queries)
        {
            // A fresh GUID folder keeps uploads of files with the same name from overwriting each
            // other while keeping the original file name.
            var key = $"temp/{Guid.NewGuid()}/{Path.GetFileName(filePath)}";

            // Upload file to S3
            using (var transferUtility = new TransferUtility(_s3))
            {
                // The upload happens before the try, so a failed upload leaves nothing for the
                // finally block to delete.
                await transferUtility.UploadAsync(filePath, _bucketName, key);
            }

            // The finally block deletes the object whether the job succeeds, fails, times out or
            // throws.
            try
            {
                // Analyze document from S3
                var request = new StartDocumentAnalysisRequest
                {
                    DocumentLocation = new DocumentLocation
                    {
                        S3Object = new Amazon.Textract.Model.S3Object
                        {
                            Bucket = _bucketName,
                            Name = key
                        }
                    },
                    FeatureTypes = new List<string> { "FORMS" }
                };

                if (queries != null && queries.Any())
                {
                    request.FeatureTypes.Add("QUERIES");
                    request.QueriesConfig = new QueriesConfig
                    {
                        Queries = queries.Select(q => new Amazon.Textract.Model.Query
                        {
                            Text = q.Text,
                            Alias = q.Alias
                        }).ToList()
                    };
                }

                // The start call returns only a JobId. Results are fetched with
                // GetDocumentAnalysis using that id.
                var startResponse = await _textract.StartDocumentAnalysisAsync(request);

                var getResultsRequest = new GetDocumentAnalysisRequest { JobId = startResponse.JobId };
                GetDocumentAnalysisResponse response = null;
                DateTime startTime = DateTime.UtcNow;

                do
                {
                    if (DateTime.UtcNow - startTime > TimeSpan.FromMinutes(MAX_COMPLETION_WAIT_MINUTES))
                    {
                        throw new TimeoutException($"Document analysis job did not complete within {MAX_COMPLETION_WAIT_MINUTES} minutes");
                    }

                    // Any status other than SUCCEEDED or FAILED keeps the loop polling until the
                    // time limit.
                    response = await _textract.GetDocumentAnalysisAsync(getResultsRequest);
                    if (response.JobStatus == JobStatus.SUCCEEDED)
                    {
                        break;
                    }
                    else if (response.JobStatus == JobStatus.FAILED)
                    {
                        throw new Exception("Document analysis job failed: " + response.StatusMessage);
                    }

                    // At one poll per second plus call time, the 15-minute limit allows at most
                    // about 900 polls.
                    await Task.Delay(1000); // Wait 1 second before polling again
                } while (true);

                // Collect all blocks across pagination
                var allBlocks = new List<Block>();
                // The successful poll response already holds the first page of blocks, so paging
                // starts from its NextToken.
                allBlocks.AddRange(response.Blocks);
                var nextToken = response.NextToken;
                while (!string.IsNullOrEmpty(nextToken))
                {
                    // The same request object is reused; only NextToken changes between pages,
                    // until a response returns no token.
                    getResultsRequest.NextToken = nextToken;
                    response = await _textract.GetDocumentAnalysisAsync(getResultsRequest);
                    allBlocks.AddRange(response.Blocks);
                    nextToken = response.NextToken;
                }

                // Build and return the import payload consistent with AnalyzeDocument path
                return BuildImportResultFromBlocks(allBlocks);
            }
            finally
            {
                // Clean up S3 file
                await _s3.DeleteObjectAsync(_bucketName, key);
            }
        }

        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
