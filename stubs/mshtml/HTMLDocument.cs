// Stand-in for the COM interop assembly mshtml: only the document types the client casts
// WebBrowser.Document to (QuestionEditMp3Win, WeClassPlayVideoView) and the members it calls.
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
