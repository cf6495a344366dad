/// <summary>
/// Request contract: builds a URL, supplies POST bytes, and takes response bytes with an error
/// string.
/// </summary>
public interface IRequest
{
    string prepareURL();

    byte[] parsePostData();

    void parseResponse(byte[] data, string errror);
}
