/*
 * A printer entry: its name and an amount, both held as strings.
 */
namespace SuperClass.SetupSystem
{
    public class Printers
    {
        public string printName;
        public string amount;
    }
}
