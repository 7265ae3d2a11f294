/*
 * Four separate groups of codes share this enum, each numbered from 0, so names from different
 * groups with the same number compare equal.
 */
namespace Greed;

public enum AttributeValue
{
    EX_None    = 0x0,
    EX_Regular = 0x1,
    EX_Low     = 0x2,
    EX_High    = 0x3,
    
    /// <summary>
    /// Regular has the value 0, the same as EX_None, Type_First and J_Regular.
    /// </summary>
    Regular = 0x0,
    Low     = 0x1,
    High    = 0x2,
    None    = 0x3,
    
    Type_First  = 0x0,
    Type_Both   = 0x1,
    Type_Second = 0x2,
    
    J_Regular = 0x0,
    J_Chest   = 0x1,
    J_Shield  = 0x2,
    J_Mult    = 0x3
}
