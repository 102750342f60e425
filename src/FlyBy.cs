// Type of the Jungle level's unused list of fly-pasts; the code gives it no members.
namespace Fields
{
    class FlyBy
    {
    }
}
