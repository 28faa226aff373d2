// Stand-in for the COM type IISOle.MimeMap of IIS's ADSI provider (a MIME map of the metabase).
// Mono cannot activate COM classes, so nothing here makes one; the type only lets the code that
// names it compile.
namespace IISOle
{
    public interface MimeMap
    {
        string Extension { get; set; }

        string MimeType { get; set; }
    }
}
