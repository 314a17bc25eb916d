// Stand-in for the native image libraries' lens-correction database. The stand-in holds no lens
// profiles, so no camera and lens combination matches one.
namespace Quarevel.Engine
{
    public static class LensOperations
    {
        /// <summary>getMatchingLenses(file, model, lensInfo, aperture, focalLength, names, lengths): the number of lenses found.</summary>
        public static object getMatchingLenses(object[] args)
        {
            return 0;
        }
    }
}
