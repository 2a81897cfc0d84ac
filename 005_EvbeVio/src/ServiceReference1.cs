/*
 * superpoint.xaml.cs imports ServiceReference1 (a generated WCF service reference) but uses
 * nothing from it; the namespace only has to exist.
 */
namespace ServiceReference1
{
}
