using EventApp.Core.Model;
using EventApp.Core.VirtualTableModels;

namespace EventApp.Core.VirtualTableModels;

/// <summary>
/// Explicit values from 0 to 4; casts depend on these numbers.
/// </summary>
public enum VTType
{
    Program = 0,
    Information = 1,
    Participant = 2,
    Dialogue = 3,
    MyInformation = 4
}
