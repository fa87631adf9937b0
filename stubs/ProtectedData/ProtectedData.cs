// Stand-in for DPAPI (System.Security.Cryptography.ProtectedData), used by the test project only:
// the real package throws PlatformNotSupportedException off Windows. It does NOT encrypt anything;
// Protect and Unprotect hand back a copy of the bytes, so the stores that seal their files can be
// tested on Linux. The Windows build references the real package.
namespace System.Security.Cryptography;

/// <summary>Whose key would seal the data; kept for the callers' signatures, not used.</summary>
public enum DataProtectionScope
{
    CurrentUser,
    LocalMachine,
}

/// <summary>Protect and Unprotect as the program calls them, passing the bytes through.</summary>
public static class ProtectedData
{
    public static byte[] Protect(byte[] userData, byte[]? optionalEntropy, DataProtectionScope scope) =>
        (byte[])userData.Clone();

    public static byte[] Unprotect(byte[] encryptedData, byte[]? optionalEntropy, DataProtectionScope scope) =>
        (byte[])encryptedData.Clone();
}
