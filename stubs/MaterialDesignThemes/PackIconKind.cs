// Stand-in for the MaterialDesignThemes package, which NuGet does not serve here: only the icon kinds NetSerial uses.
namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        Play,
        Stop
    }
}
