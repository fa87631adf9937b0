/*
 * Gathers machine identity values into a dictionary keyed by field name: BIOS and baseboard
 * strings and a display adapter description from the registry, the CPUID hypervisor flag, OS
 * architecture and OS version. Each registry value is passed through ReferralRules.SignalValue
 * before it is stored, and every call to Collect reads everything again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.X86;
using System.Security;
using Renteno.Helpers;
using Renteno.Referral;
using Microsoft.Win32;

namespace Renteno.Network;

/// <summary>
/// The referral client's evidence: display-safe identity strings read from the registry and CPUID.
/// Unreadable registry values are logged and reported as null.
/// </summary>
public static class VmSignals
{
    public static Dictionary<string, object?> Collect() => new()
    {
        ["manufacturer"]         = Read(BiosKey, "SystemManufacturer"),
        ["model"]                = Read(BiosKey, "SystemProductName"),
        ["biosVendor"]           = Read(BiosKey, "BIOSVendor"),
        ["biosVersion"]          = Read(BiosKey, "BIOSVersion"),
        ["baseboardManufacturer"]= Read(BiosKey, "BaseBoardManufacturer"),
        ["baseboardProduct"]     = Read(BiosKey, "BaseBoardProduct"),
        ["gpuName"]              = Read(DisplayClassKey, "DriverDesc"),
        ["hypervisorPresent"]    = HypervisorBit(),
        ["arch"]                 = RuntimeInformation.OSArchitecture.ToString(),
        ["osVersion"]            = Environment.OSVersion.VersionString,
    };

    private const string BiosKey = @"HARDWARE\DESCRIPTION\System\BIOS";
    /// <summary>
    /// Only the 0000 instance under the display adapter class is read, so other adapters are not
    /// reported.
    /// </summary>
    private const string DisplayClassKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";

    private static string? Read(string key, string name)
    {
        try
        {
            using var k = Registry.LocalMachine.OpenSubKey(key);
            // A missing key or value passes null to SignalValue through the null-conditional
            // chain, and non-string values are converted to text with ToString.
            return ReferralRules.SignalValue(k?.GetValue(name)?.ToString());
        }
        catch (Exception ex) when (ex is SecurityException or UnauthorizedAccessException or System.IO.IOException)
        {
            // best-effort, but a log line explaining the gap beats a silently null column.
            FileLog.Append("referral.log", $"registry {name} unreadable ({ex.GetType().Name})");
            // Only security, access and IO errors are caught; any other exception propagates out
            // of Collect.
            return null;
        }
    }

    private static bool? HypervisorBit()
    {
        // On processors without x86 CPUID support the flag is null, meaning unknown, not false.
        if (!X86Base.IsSupported) return null;
        // CPUID.1:ECX bit 31 — hypervisor present.
        var (_, _, ecx, _) = X86Base.CpuId(1, 0);
        return (ecx & 0x80000000) != 0;
    }
}
