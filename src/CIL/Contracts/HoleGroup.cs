namespace ProGen.CIL.Contracts
{
    /// <summary>
    /// Which holes a delete takes with the one clicked: the hole itself, its row along either axis,
    /// or one of the lock fittings' groups.
    /// </summary>
    public enum HoleGroup
    {
        Item,
        Axis1,
        Axis2,
        Lock15,
        Lock8,
        LockExcenter,
        LockCLevel,
        LockVertical,
    }
}
