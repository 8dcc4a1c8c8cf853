/*
 * Content host listing z7 tracks, readable by position or by string id, with an onremovetrack
 * event taking xS handlers.
 */
using System.Collections.Generic;

[P("VideoTrackList")]
internal interface IVideoTrackList : IContentHost, System.Collections.Generic.IEnumerable<z7>, System.Collections.IEnumerable
{
    [x(d.Getter)]
    z7 this[int index]
    {
        get;
    }

    [P("getTrackById")]
    z7 getTrackById(string id);

    [P("onremovetrack")]
    event xS onremovetrack;
}
