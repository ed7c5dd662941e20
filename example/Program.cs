// Plays the host's part: loads the title scene, then reads one command a line from standard input.
using System;

Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    Host.Run(line);
}
