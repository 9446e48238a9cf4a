/*
 * Callbacks for palette selection, working-color edits and whole-palette changes.
 */
namespace Someditc  
{
    public interface PaletteListener
    {
        void selectedIndexChanged(int index);
        void workingColorModified(int r, int g, int b);
        void paletteModified();
    }
}
