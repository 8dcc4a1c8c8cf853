/*
 * Timer contract scheduling one-shot or repeating Action<FieldOptions> callbacks after a timeout
 * and returning integer handles that the matching clear methods take.
 */
using System;

[P("WindowTimers")]
[G]
internal interface IWindowTimers
{
    [P("setTimeout")]
    int setTimeout(Action<FieldOptions> handler, int timeout);

    [P("clearTimeout")]
    void clearTimeout(int handle);

    [P("setInterval")]
    int setInterval(Action<FieldOptions> handler, int timeout);

    [P("clearInterval")]
    void clearInterval(int handle);
}
