/*
 * A static front for logging: every method passes its arguments unchanged to one shared Logger, so
 * callers need no logger instance of their own. Each level (Trace, Fatal, Verbose, Debug, Info,
 * Warn, Error) offers the same five forms: a plain message, a format string with arguments, an
 * exception, and an exception with a plain or formatted message. Trace also has forms that take a
 * LogCategory first.
 */
using System;
using System.Diagnostics;
using System.Security;

using ZalriLio.ObjectLevelRecovery.Properties;

internal class Log
{
  /// <summary>
  /// Created once when the class is first used and shared by every call below, always under the
  /// name passed here.
  /// </summary>
  private static readonly Logger _tracer = new Logger( "Log" );

  /// <summary>
  /// The forms taking a LogCategory pass it on with the message; the Trace forms further down pass
  /// no category.
  /// </summary>
  public static void Trace( LogCategory type, string message )
  {
    _tracer.Trace( type, message );
  }
  /// <summary>
  /// The message and args are handed on as they are, so any formatting of the arguments into the
  /// message happens inside Logger, not here.
  /// </summary>
  public static void Trace( LogCategory type, string message, params object[] args )
  {
    _tracer.Trace( type, message, args );
  }
  /// <summary>
  /// Exception forms pass the exception object itself rather than its text, so Logger decides what
  /// of it is written.
  /// </summary>
  public static void Trace( LogCategory type, Exception ex )
  {
    _tracer.Trace( type, ex );
  }
  public static void Trace( LogCategory type, Exception ex, string message )
  {
    _tracer.Trace( type, ex, message );
  }
  public static void Trace( LogCategory type, Exception ex, string message, params object[] args )
  {
    _tracer.Trace( type, ex, message, args );
  }
  public static void Trace( string message )
  {
    _tracer.Trace( message );
  }
  public static void Trace( string message, params object[] args )
  {
    _tracer.Trace( message, args );
  }
  public static void Trace( Exception ex )
  {
    _tracer.Trace( ex );
  }
  public static void Trace( Exception ex, string message )
  {
    _tracer.Trace( ex, message );
  }
  public static void Trace( Exception ex, string message, params object[] args )
  {
    _tracer.Trace( ex, message, args );
  }
  /// <summary>
  /// The level is chosen by which Logger method is called, not by an argument, so each level needs
  /// its own set of forwarding methods.
  /// </summary>
  public static void Fatal( string message )
  {
    _tracer.Fatal( message );
  }
  public static void Fatal( string message, params object[] args )
  {
    _tracer.Fatal( message, args );
  }
  public static void Fatal( Exception ex )
  {
    _tracer.Fatal( ex );
  }
  public static void Fatal( Exception ex, string message )
  {
    _tracer.Fatal( ex, message );
  }
  public static void Fatal( Exception ex, string message, params object[] args )
  {
    _tracer.Fatal( ex, message, args );
  }
  public static void Verbose( string message )
  {
    _tracer.Verbose( message );
  }
  public static void Verbose( string message, params object[] args )
  {
    _tracer.Verbose( message, args );
  }
  public static void Verbose( Exception ex )
  {
    _tracer.Verbose( ex );
  }
  public static void Verbose( Exception ex, string message )
  {
    _tracer.Verbose( ex, message );
  }
  public static void Verbose( Exception ex, string message, params object[] args )
  {
    _tracer.Verbose( ex, message, args );
  }

  /// <summary>
  /// Conditional("DEBUG") makes the compiler drop every call to these methods, including evaluation
  /// of their arguments, when the calling code is built without DEBUG; a Debug argument with side
  /// effects therefore runs only in debug builds.
  /// </summary>
  [System.Diagnostics.Conditional( "DEBUG" )]
  public static void Debug( string message )
  {
    _tracer.Debug( message );
  }
  [System.Diagnostics.Conditional( "DEBUG" )]
  public static void Debug( string message, params object[] args )
  {
    _tracer.Debug( message, args );
  }
  [System.Diagnostics.Conditional( "DEBUG" )]
  public static void Debug( Exception ex )
  {
    _tracer.Debug( ex );
  }
  [System.Diagnostics.Conditional( "DEBUG" )]
  public static void Debug( Exception ex, string message )
  {
    _tracer.Debug( ex, message );
  }
  [System.Diagnostics.Conditional( "DEBUG" )]
  public static void Debug( Exception ex, string message, params object[] args )
  {
    _tracer.Debug( ex, message, args );
  }

  public static void Info( string message )
  {
    _tracer.Info( message );
  }
  public static void Info( string message, params object[] args )
  {
    _tracer.Info( message, args );
  }
  public static void Info( Exception ex )
  {
    _tracer.Info( ex );
  }
  public static void Info( Exception ex, string message )
  {
    _tracer.Info( ex, message );
  }
  public static void Info( Exception ex, string message, params object[] args )
  {
    _tracer.Info( ex, message, args );
  }

  public static void Warn( string message )
  {
    _tracer.Warn( message );
  }
  public static void Warn( string message, params object[] args )
  {
    _tracer.Warn( message, args );
  }
  public static void Warn( Exception ex )
  {
    _tracer.Warn( ex );
  }
  public static void Warn( Exception ex, string message )
  {
    _tracer.Warn( ex, message );
  }
  public static void Warn( Exception ex, string message, params object[] args )
  {
    _tracer.Warn( ex, message, args );
  }

  public static void Error( string message )
  {
    _tracer.Error( message );
  }
  public static void Error( string message, params object[] args )
  {
    _tracer.Error( message, args );
  }
  public static void Error( Exception ex )
  {
    _tracer.Error( ex );
  }
  public static void Error( Exception ex, string message )
  {
    _tracer.Error( ex, message );
  }
  public static void Error( Exception ex, string message, params object[] args )
  {
    _tracer.Error( ex, message, args );
  }

}
