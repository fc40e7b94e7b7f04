/*
 * Named app signals; SaveSettings is the only one declared here.
 */
namespace ObreRo
{
    public enum Signals
    {
        SaveSettings,
    }
}
