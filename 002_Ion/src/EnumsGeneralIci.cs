using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

/// <summary>
/// General writings in the legacy measurement lines; each is matched by its display name.
/// </summary>
internal enum EnumsGeneralIci
{
    VOLTAGE,
    CURRENT,
    [Display(Name = "s")]
    SECONDS,
}

/// <summary>
/// MI3003 writings (immitance functions, measurement and test methods) in the legacy measurement lines.
/// </summary>
internal enum EnumsMi3003Writings
{
    Z, L, C, Theta, R, X, M, D, Q,
    NORMAL, LCL_DS_ADJUST,
    CALIBRATED_OPEN, CALIBRATED_SHORT, CALIBRATED_NULL,
    MEAS_CMD_4000,
}

internal static class EnumDisplayExtensions
{
    /// <summary>
    /// The name given by the member's <see cref="DisplayAttribute"/>, else the member's own name.
    /// </summary>
    public static string GetDisplayName(this Enum value)
    {
        var member = value.GetType().GetField(value.ToString());
        return member?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
    }
}
