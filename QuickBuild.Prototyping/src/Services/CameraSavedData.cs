/*
 * One camera's entry in the workspace camera JSON, pointing at the file that holds its FIFO
 * settings.
 */
using System;

namespace QuickBuild.Prototyping.Services
{
    public class CameraSavedData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public Guid? FilmstripSource { get; set; }

        public string Model { get; set; }
    }
}
