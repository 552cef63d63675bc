/*
 * Starts the game's part and plays the events named on the command line, in order:
 * collide:NAME, kill:CAUSE, nutcracker, landmine, turret, spike, oldbird:D, wait:SECONDS.
 */
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var game = new GameHost();
        foreach (string gameEvent in args) game.Play(gameEvent);
        Console.WriteLine(game.Screen());
    }
}
