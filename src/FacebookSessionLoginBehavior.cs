/// <summary>
/// Three login behavior choices with implicit values 0 to 2, SSO_ONLY being 0.
/// </summary>
public enum FacebookSessionLoginBehavior
{
    SSO_ONLY,
    SSO_WITH_FALLBACK,
    SUPPRESS_SSO,
}
