/*
 * Delegate type for handlers that receive a sender and progress event arguments.
 */
using System;

internal delegate void StatusHandler(object sender, ProgressEventArgs e);
