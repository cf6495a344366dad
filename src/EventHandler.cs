/*
 * Declares a callback type with no parameters and no return value.
 */
using System;

public delegate void EventHandler();
