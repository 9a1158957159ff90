using UnityEngine;

/// <summary>
/// A touch made in code, kept by InputHelper as the last fake touch.
/// </summary>
public class TouchCreator
{
}
