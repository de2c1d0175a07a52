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
    MyInformation = 4,
    // The names the full-text search's rows go by: a session, a question and answer (a kind of its
    // own), a person, a dialogue and an information document.
    PROGRAM = Program,
    QA = 5,
    FAMILY = Participant,
    DIALOGUE = Dialogue,
    INFORMATIONDOCUMENT = Information
}
