/*
 * Two connection form modes: New, which is the zero default, and Edit.
 */
namespace SelsaRen.Generate.ViewModel.Common
{
    public enum ConnectionFormType
    {
        New = 0,
        Edit = 1
    }
}
