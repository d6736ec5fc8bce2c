/*
 * Room categories with implicit values running from 0 for Kitchen to 10 for Other, so reordering
 * the members changes their numbers.
 */
namespace Bratazo.Common.InteractiveMaps
{
    public enum RoomCategory
    {
        Kitchen,
        DiningRoom,
        Hall,
        LivingRoom,
        Bedroom,
        TVRoom,
        Bathroom,
        ChildrenRoom,
        Office,
        Storage,
        Other
	}
}
