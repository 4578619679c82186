/// <summary>
/// Count is 4, which equals the number of motion styles listed before it.
/// </summary>
public enum MotionStyle { Walking, Biking, Driving, PublicTransport, Count }
