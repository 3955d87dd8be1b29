// The start: does Unity's part for the game's scripts. Builds the scenes, loads the menu, clicks Host or Join
// as the command line says (`host` or `join`), runs the frame loop until Ctrl+C, then quits as Unity does.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main( string[] _Args )
	{
		bool quit = false;
		Console.CancelKeyPress += ( sender, e ) => { e.Cancel = true; quit = true; };

		GameScenes.Register();
		SceneManager.LoadScene( 0 );
		Engine.Frame();

		string click = ( _Args.Length > 0 ) ? _Args[ 0 ] : "";
		if( click == "host" )
		{
			GameScenes.HostButton.onClick.Invoke();
		}
		else if( click == "join" )
		{
			GameScenes.JoinButton.onClick.Invoke();
		}

		while( !quit )
		{
			Engine.Frame();
			Thread.Sleep( 16 );
		}
		Engine.Quit();
	}
}
