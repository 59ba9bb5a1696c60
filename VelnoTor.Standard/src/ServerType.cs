namespace VelnoTor
{
    /// <summary>
    /// Chooses the service's base address (see MidatraService.GetBaseUrl). The names match the
    /// program's own server type setting, which is parsed into this enum by name.
    /// </summary>
    public enum ServerType
    {
        Undefined,
        Production,
        Staging,
        Development,
        Primary,
        Secondary,
        Localhost,
        Local
    }
}
