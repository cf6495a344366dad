/*
 * Callback type that passes one Unity Texture2D to its handler.
 */
using UnityEngine;

public delegate void EventHandlerWWWTexture(Texture2D texture);
