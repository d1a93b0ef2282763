/*
 * Shared enums for scale modes, puff kinds, building part kinds and physics body types; Static and
 * Dynamic are fixed explicitly at 0 and 2.
 */
namespace wolfpuff
{
    public enum Scale
    {
        None,
        Both,
        Width,
        Height,
    }

    public enum PuffType { NORMAL, FIRE, ICE, SMELLY}
    public enum BuildingPartType { LONG_STICK, SHORT_STICK, SQUARE, TRIANGLE, CIRCLE}
    namespace Physics
    {
        public enum BodyType
        {
            Static = 0,
            Dynamic = 2,
        }
    }

}
