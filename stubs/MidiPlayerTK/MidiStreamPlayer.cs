// Stand-in for Maestro MidiPlayerTK's MidiStreamPlayer: plays the events a script hands it at
// once (no sound; each note-on is recorded for the host in UnityHost.MidiNotesPlayed).
namespace MidiPlayerTK
{
    public class MidiStreamPlayer : MidiSynth
    {
        public void MPTK_PlayEvent(MPTKEvent evnt)
        {
            if (evnt == null) return;
            if (evnt.Command == MPTKCommand.NoteOn && evnt.Velocity > 0) Sound(evnt, evnt.Value);
        }
    }
}
