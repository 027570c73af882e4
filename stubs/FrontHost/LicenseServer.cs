// Stand-in for the terminal's licence server: it refuses every module.
public static class LicenseServer
{
    public static bool IsGranted(int moduleId) => false;
}
