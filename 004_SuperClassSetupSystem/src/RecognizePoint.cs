/*
 * An area given by two points, (x1, y1) and (x2, y2), as doubles.
 */
namespace SuperClass.SetupSystem
{
   public class RecognizePoint
    {
       public double x1;
       public double y1;
       public double x2;
       public double y2;
    }
}
