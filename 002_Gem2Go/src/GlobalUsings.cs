global using Gem2Go.Contracts;
