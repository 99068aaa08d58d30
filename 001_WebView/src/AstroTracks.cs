/*
 * Supplies the fixed list of track titles, filled once by the static constructor before first use.
 * Entry i labels the button for the i-th .mid file the track list finds, so the list needs at
 * least as many titles as there are files.
 */
using System.Collections.Generic;



public static class AstroTracks
{
    public static List<string> Tracks;

    static AstroTracks()
    {
        List<string> validTracks = new List<string>();

        validTracks.Add("A Space Odissey - Richard Strauss");
        validTracks.Add("You Are My Sunshine - J. Davis, C. Mitchell");
        validTracks.Add("Symphony No.5, Op.67 - L. V. Beethoven");
        validTracks.Add("L' Elephant (Carnival of the Animals) - Camille Saint-Saens");
        validTracks.Add("Canon in D - J. Pachelbel");
        validTracks.Add("William Tell (Overture) - Rossini");
        validTracks.Add("4 Seasons (Spring) - A. Vivaldi");
        validTracks.Add("Hungarian Dance No. 5 - J.Brahms");
        validTracks.Add("The Magic Flute (Der Vogelfanger) - W. A. Mozart");
        validTracks.Add("Bolero - M. Ravel");

        Tracks = validTracks;
    }
}
