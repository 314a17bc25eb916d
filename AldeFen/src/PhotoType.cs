/*
 * Names five photo types; as plain enum members their values run 0 to 4 in order.
 */
namespace AldeFen
{
    public enum PhotoType
    {
        Normal,
        Average,
        AverageManaged,
        AverageManaged2,
        HighlightShadowsAuto
    }
}
