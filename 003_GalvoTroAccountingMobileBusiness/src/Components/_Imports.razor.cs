/*
 * Declares an empty class whose single Execute method does nothing.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Components;

public class _Imports
{
    protected void Execute()
    {
    }
}
