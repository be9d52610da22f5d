// Stand-in for package Howler.Blazor, written from the library's callers: they only register these types.
namespace Howler.Blazor.Components;

public interface IHowl { }

public interface IHowlGlobal { }

public class Howl : IHowl { }

public class HowlGlobal : IHowlGlobal { }
