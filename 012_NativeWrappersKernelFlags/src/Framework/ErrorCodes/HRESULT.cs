namespace NativeWrappers.Framework.ErrorCodes
{
    /// <summary>
    /// The result code that a Windows function returns: negative on failure (E_FAIL, an invalid argument …).
    /// </summary>
    public readonly struct HRESULT
    {
        public static readonly HRESULT E_FAIL = new HRESULT(unchecked((int)0x80004005));

        public HRESULT(int code)
        {
            Code = code;
        }

        public int Code { get; }

        public bool Succeeded => Code >= 0;

        public bool Failed => Code < 0;

        public static bool operator ==(HRESULT left, HRESULT right) => left.Code == right.Code;

        public static bool operator !=(HRESULT left, HRESULT right) => left.Code != right.Code;

        public override bool Equals(object obj) => obj is HRESULT other && other.Code == Code;

        public override int GetHashCode() => Code;
    }
}
