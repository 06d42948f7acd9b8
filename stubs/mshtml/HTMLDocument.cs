// Stand-in for the COM interop assembly mshtml: only the document types the client casts
// WebBrowser.Document to (QuestionEditMp3Win, WeClassPlayVideoView) and the members it calls.
// The client references it only when not building on Windows; on Windows it references the MSHTML
// interop assembly Microsoft.mshtml instead, as these plain interfaces can't take the COM document.
namespace mshtml
{
    public interface HTMLDocument
    {
        IHTMLElement getElementById(string v);
        IHTMLElement documentElement { get; }
        IHTMLElement body { get; }
    }

    public interface IHTMLElement
    {
        string outerText { get; set; }
        IHTMLStyle style { get; }
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
    }

    public interface IHTMLStyle
    {
        string overflow { get; set; }
    }
}
