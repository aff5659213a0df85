// Stand-in for the PDF engine's functions that the certificate chain dialog reads through the wrapper (083's
// CertificateCalls.cs): the engine is a renderer and is not rebuilt. A certificate has no issuer, no attributes and
// no times here: a checked call answers -989 (unsupported), a query its empty value.
namespace PDFEngine {
public unsafe partial class Module1 {
    public static char* CertificateGetIssuerAttribute(CPdfCertificate* a0, char* a1) { return null; }
    public static CPdfCertificate* CertificateGetIssuerCertificate(CPdfCertificate* a0) { return null; }
    public static int CertificateGetData(CPdfCertificate* a0, byte** a1, int* a2) { return -989; }
    public static long CertificateGetTime(CPdfCertificate* a0, int a1) { return 0; }
}
}
