using System.Collections.Generic;
using MirDB;

namespace Library
{
    /// <summary>A help category of the game data: its pages, each with titled sections.</summary>
    public sealed class ClientHelpCategory : DBObject
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public List<ClientHelpPage> Pages { get; set; }
    }

    public sealed class ClientHelpPage
    {
        public int Index { get; set; }
        public string Title { get; set; }
        public List<ClientHelpSection> Sections { get; set; }
    }

    public sealed class ClientHelpSection
    {
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
