/*
 * Runs the game; outside a debugger, any exception that escapes it is caught and passed to
 * ExceptionGame, which runs in its place.
 */
using System;

namespace Fields
{
	static class Program
	{
		static void Main(string[] args)
		{
			Run<FieldsGame>();
		}

		public static void Run<T>() where T : Microsoft.Xna.Framework.Game, new()
		{
			// With a debugger attached, exceptions are left uncaught so that they reach it.
			if (System.Diagnostics.Debugger.IsAttached)
			{
				using (var game = new T())
				{
					game.Run();
				}
			}
			else
				try
				{
					using (var game = new T())
					{
						game.Run();
					}
				}
				catch (Exception e)
				{
					using (var game = new ExceptionGame(e))
					{
						game.Run();
					}
				}
		}
	}
}
