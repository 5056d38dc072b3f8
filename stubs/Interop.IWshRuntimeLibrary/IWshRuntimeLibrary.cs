// Stand-in for the Windows Script Host interop (IWshRuntimeLibrary), which on Windows is generated from
// the type library and which nothing serves here. It declares only the members ShortcutCreator calls;
// the shell object itself comes from COM on Windows, which Mono does not have.
namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        int WindowStyle { get; set; }

        string Description { get; set; }

        string IconLocation { get; set; }

        void Save();
    }
}
