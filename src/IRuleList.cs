/*
 * Enumerable sequence of CSS style rules that also returns a SettingsBase.
 */
using System.Collections;
using System.Collections.Generic;

internal interface IRuleList : System.Collections.Generic.IEnumerable<ICssStyleRule>, System.Collections.IEnumerable
{
    SettingsBase GetRules();
}
