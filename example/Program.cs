/*
 * Starts the game's part and plays the events named on the command line, in order:
 * collide:NAME, kill:CAUSE, nutcracker, landmine, turret, spike, oldbird:D, wait:SECONDS.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var game = new GameHost();
        foreach (string gameEvent in args)
        {
            // As in the game, an exception from an event is logged and the game goes on.
            try
            {
                game.Play(gameEvent);
            }
            catch (Exception error)
            {
                Debug.LogException(error);
            }
        }
        Console.WriteLine(game.Screen());
    }
}
