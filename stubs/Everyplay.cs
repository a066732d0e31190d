// Stand-in for the Everyplay SDK (gameplay video sharing): it records what was asked of it.
using System;
using System.Collections.Generic;

public static class Everyplay
{
    public static readonly List<string> Asked = new List<string>();

    public static void Show()
    {
        Asked.Add("Show");
        Console.WriteLine("[everyplay] Show");
    }
}
