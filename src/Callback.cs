/*
 * A parameterless callback, e.g. what to do once the Game Center sign-in has finished.
 */
public delegate void Callback();
