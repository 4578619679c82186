/// <summary>
/// Three durability categories, numbered 0 to 2, from Ecology to Social.
/// </summary>
public enum Durability { Ecology, Economy, Social }
