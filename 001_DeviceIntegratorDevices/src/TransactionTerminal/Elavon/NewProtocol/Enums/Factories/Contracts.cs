using System.Collections.Generic;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    /// <summary>
    /// Builds the byte form of single request tags, each array starting with the tag and ending
    /// with the content. Request classes receive one instance through GetTcpFrame, so every request
    /// frame is built with the same encoding.
    /// </summary>
    public interface ITagsByteFactory
    {
        /// <summary>
        /// Creates byte[] with tag value which by spec is a string
        /// </summary>
        /// <param name="tag">Tag to add at the beaginning of created array</param>
        /// <param name="content">Content to add at the end of array</param>
        /// <returns>Created byte array</returns>
        byte[] CreateWithStringTag(System.Enum tag, string content);
        
        /// <summary>
        /// Creates byte[] with tag value which by spec is a string
        /// </summary>
        /// <param name="tag">Tag to add at the beaginning of created array</param>
        /// <param name="content">Content to add at the end of array</param>
        /// <param name="option">Option how the length is calculated</param>
        /// <returns>Created byte array</returns>
        byte[] CreateWithStringTag(System.Enum tag, string content, RangeOption option, int customLength = 0);

        /// <summary>
        /// Creates byte[] with tag value which by spec is an int represented in the spec
        /// </summary>
        /// <param name="tag">Tag to add at the beaginning of created array</param>
        /// <param name="content">Content to add at the end of array, length is specified in the spec</param>
        /// <returns>Created byte array</returns>
        byte[] CreateWithIntTag(System.Enum tag, int content);

        /// <summary>
        /// Creates byte[] with tag value which by spec is an int represented in the spec
        /// </summary>
        /// <param name="tag">Tag to add at the beaginning of created array</param>
        /// <param name="content">Content to add at the end of array, length is specified in the spec</param>
        /// <param name="option">Option how the length is calculated</param>
        /// <returns>Created byte array</returns>
        byte[] CreateWithIntTag(System.Enum tag, int content, RangeOption option, int customLength = 0);

        /// <summary>
        /// Creates byte[] with tag value which by spec is array
        /// </summary>
        /// <param name="tag">Tag to add at the beaginning of created array</param>
        /// <param name="content">Content to add at the end of array, length is specified in the spec</param>
        /// <returns>Created byte array</returns>
        byte[] CreateWithCharTag(System.Enum tag, params char[] content);
    }

    /// <summary>
    /// Splits a received frame into its tags; what a caller then reads from each tag goes through
    /// IValueExtractor.
    /// </summary>
    public interface ITagsExtractor
    {
        /// <summary>
        /// Returns a sequence, so a caller may find a tag missing or repeated and should not assume
        /// any order.
        /// </summary>
        IEnumerable<Tag> Extract(TcpFrame frame);
    }

    /// <summary>
    /// Reads typed values from single response tags. The plain getters and the OrDefault getters
    /// cover the same types, so a caller picks between them by whether a bad or missing value
    /// should surface or fall back to the type default.
    /// </summary>
    public interface IValueExtractor
    {
        /// <summary>
        /// Extracts string value from tag which by spec is a string
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Trimmed value of supplied tag</returns>
        string GetString(Tag tag);

        /// <summary>
        /// Extracts int value from tag which by spec is int
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Integer value of supplied tag</returns>
        int GetInt(Tag tag);

        /// <summary>
        /// Extracts bool value from tag which by spec is bool
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Boolean value of supplied tag</returns>
        bool GetBool(Tag tag);

        /// <summary>
        /// Extracts short value from tag which by spec is short
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>short value of supplied tag</returns>
        short GetShort(Tag tag);

        /// <summary>
        /// Tries to extract enum value from tag which by spec is char[]
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <param name="value">Extracted value</param>
        /// <returns>True if extraction is successful, false if not</returns>
        bool TryGetEnumFromCharArray<T>(Tag tag, out T value) where T: struct, System.IConvertible;

        /// <summary>
        /// Extracts string value from tag which by spec is a string
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Value of supplied tag or default(string)</returns>
        string GetStringOrDefault(Tag tag);

        /// <summary>
        /// Extracts int value from tag which by spec is int
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Value of supplied tag or default(int)</returns>
        int GetIntOrDefault(Tag tag);

        /// <summary>
        /// Extracts bool value from tag which by spec is bool
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Value of supplied tag or default(bool)</returns>
        bool GetBoolOrDefault(Tag tag);

        /// <summary>
        /// Extracts short value from tag which by spec is short
        /// </summary>
        /// <param name="tag">Tag which supplied in the response</param>
        /// <returns>Value of supplied tag or default(short)</returns>
        short GetShortOrDefault(Tag tag);
    }
}
