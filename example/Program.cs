// The start: dotnet run --project example -- [player] [room]
// Joins the room through GlobalManager, builds the game scene, then runs frames and reads typed lines.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            GlobalManager gm = GameScene.Join(args.Length > 0 ? args[0] : "Player1", args.Length > 1 ? args[1] : "General (PG)");
            if (gm.sfs?.LastJoinedRoom == null)
            {
                Console.WriteLine("Could not join the room.");
                return;
            }
            GameScene.Build(gm);
            Console.WriteLine($"In room \"{gm.currentRoomName}\" as {gm.playerName}. Commands: click, type, submit, key, toggle, slide, wait, show, server set, server say, quit");

            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            // About 30 frames a second while no line comes; the end of the input quits.
            while (!Host.quitRequested)
            {
                Host.Frame(1f / 30f);
                if (lines.TryTake(out string line, 33))
                {
                    Console.WriteLine("> " + line);
                    GameScene.Run(line);
                }
                else if (lines.IsCompleted) Application.Quit();
            }
        }
    }
}
