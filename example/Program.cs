using System;
using AssemblyCSharp.Api;
using UnityEngine;

// Starts the account server stand-in, builds the scene and reads host events, one a line.
using (AccountServer server = new AccountServer().Start())
{
    Apis.BaseUrl = server.Url;
    Scene.Build();
    Scene.Frame();
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        try
        {
            Scene.Run(line);
        }
        catch (Exception e)
        {
            Console.WriteLine("Error: " + e.Message);
        }
    }
    Host.Clear();
}
