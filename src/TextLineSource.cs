/*
 * Declares a sealed ContentSource subtype that adds no members.
 */
using System.Runtime.CompilerServices;
using SautinSoft.Pdf.Content;
using SkiaSharp;

internal sealed class TextLineSource : ContentSource
{
}
