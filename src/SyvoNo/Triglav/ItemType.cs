using System;

namespace SyvoNo.Triglav
{
    /// <summary>
    /// Bit flags: every plain type owns one bit, and NoStorage is a modifier bit combined with a
    /// plain type.
    /// </summary>
    [Flags]
    public enum ItemType
    {
        Other = 1 << 0,
        Reserved = 1 << 1,
        Potion = 1 << 2,
        Puppet = 1 << 3,
        Ring = 1 << 4,
        Armor = 1 << 5,
        Helm = 1 << 6,
        Gloves = 1 << 7,
        Boots = 1 << 8,
        Sword = 1 << 9,
        Shield = 1 << 10,
        Axe = 1 << 11,
        Mantle = 1 << 12,
        Dagger = 1 << 13,
        Nosave = 1 << 14,
        Freshy = 1 << 15,
        NoStorage = 1 << 16,
    }
}
