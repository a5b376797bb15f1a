// Stand-in for the Windows dialogs library that IVUserActivityManager.cs imports (Ookii.Dialogs):
// nothing in it is used, so only the namespace is declared.
namespace Ookii.Dialogs
{
}
