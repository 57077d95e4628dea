// Stand-in of the game's web backend, which can't be had here: the paths the scripts call, under
// both of its hosts, kept in memory and printed. Start it with
//   dotnet run --project stubs/WebServer -- [url] [version]
// (defaults http://127.0.0.1:5080 and 1.0), and point the scripts at it with WEB_BASE_URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace WebServer
{
    public static class WebBackend
    {
        public static void Main(string[] args)
        {
            WebApplication app = Create(args.Length > 1 ? args[1] : "1.0");
            app.Run(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
        }

        public static WebApplication Create(string version)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();

            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            List<(string room, string username, string filename)> voicemails = new List<(string, string, string)>();
            Dictionary<string, (string points, string score, string coins)> players = new Dictionary<string, (string, string, string)>();

            app.MapGet("/game/version.txt", () => version);

            app.MapPost("/auth/voicemail/upload.php", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                IFormFile file = form.Files["file"];
                string filename = Path.GetFileName(form["filename"].ToString());
                if (file == null || filename == "") return Results.BadRequest("missing file or filename");
                using (MemoryStream data = new MemoryStream())
                {
                    await file.CopyToAsync(data);
                    lock (files) files[filename] = data.ToArray();
                }
                string room = CleanRoom(form["room"]);
                lock (voicemails) voicemails.Add((room, form["player"], filename));
                Console.WriteLine($"[web] voicemail {filename} from {form["player"]} in {room} ({file.Length} bytes)");
                return Results.Ok("uploaded");
            });

            app.MapGet("/auth/voicemail/list.php", (string room) =>
            {
                lock (voicemails)
                    return Results.Json(new
                    {
                        voicemails = voicemails.Where(v => v.room == CleanRoom(room)).Reverse()
                            .Select(v => new { v.username, v.filename, url = "/auth/voicemail/" + v.filename })
                    });
            });

            app.MapGet("/auth/voicemail/{filename}", (string filename) =>
            {
                lock (files)
                    return files.TryGetValue(filename, out byte[] data) ? Results.File(data, "audio/wav") : Results.NotFound();
            });

            app.MapPost("/auth/update_points.php", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                lock (players) players[form["username"]] = (form["newPoints"], form["score"], Player(players, form["username"]).coins);
                Console.WriteLine($"[web] points of {form["username"]}: newPoints={form["newPoints"]} score={form["score"]}");
                return "OK";
            });

            app.MapPost("/auth/update_coins.php", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                lock (players)
                {
                    var player = Player(players, form["username"]);
                    players[form["username"]] = (player.points, player.score, form["newCoins"]);
                }
                Console.WriteLine($"[web] coins of {form["username"]}: newCoins={form["newCoins"]}");
                return "OK";
            });

            return app;
        }

        static (string points, string score, string coins) Player(Dictionary<string, (string, string, string)> players, string username)
        {
            lock (players) return players.TryGetValue(username, out var player) ? player : ("0", "0", "0");
        }

        // The room as the list request names it: spaces, parentheses and apostrophes removed.
        static string CleanRoom(string room) => new string((room ?? "").Where(c => c != ' ' && c != '(' && c != ')' && c != '\'').ToArray());
    }
}
