/*
 * Four directions; WorldMapGrid uses their int values (UP 0 through RIGHT 3) as connection keys.
 */
namespace SoMAncientCave.acnew.mapmgmt
{
    public enum ObjDir
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }
}
