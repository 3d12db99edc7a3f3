// Stand-in for DocumentScanner.exe, the document reader's program that ComboCSLRDocumentScanner starts and
// reads one JSON document per line from: it reads the document in the JSON file that
// DOCUMENT_SCANNER_STANDIN_DOCUMENT names (the document laid on the reader) and prints it on one line.
// With no document on the reader it answers that no page was read; a document it cannot read is a failed
// scan: exit code -1, which the driver answers as a failure on Windows. On Linux it reads 255 (no exit code
// there is below 0, the driver's test for a failure), takes it for a scan that printed nothing and answers nothing.
using System.Text.Json;
using System.Text.Json.Nodes;

var document = Environment.GetEnvironmentVariable("DOCUMENT_SCANNER_STANDIN_DOCUMENT");
if (string.IsNullOrEmpty(document))
{
    Console.WriteLine(new JsonObject { ["HasFirstPageData"] = false, ["HasSecondPageData"] = false }.ToJsonString());
    return 0;
}

try
{
    Console.WriteLine(JsonNode.Parse(File.ReadAllText(document)).AsObject().ToJsonString());
    return 0;
}
catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException or InvalidOperationException)
{
    Console.Error.WriteLine($"Cannot read the document {document}: {e.Message}");
    return -1;
}
