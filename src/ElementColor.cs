/*
 * Single-letter color codes for elements; enumable yields only red, green and blue, which limits
 * the colors ElementBoard loads from JSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementColor
{
    public const string Non = "w";
    public const string Red = "r";
    public const string Green = "g";
    public const string Blue = "b";
    public const string Purple = "p";

    public static IEnumerable<string> enumable()
    {
        return new [] {Red, Green, Blue};
    }
}
