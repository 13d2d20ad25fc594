// The short names the game's files use for its constant, key and track managers.
global using CONST = ksConstManager;
global using SESSION = ksConstManager.Session;
global using KEYS = ksKeyManager;
global using TRACKS = RRTracksManager;
