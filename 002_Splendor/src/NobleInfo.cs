/*
 * Client copy of a noble tile with conversions to and from its proto. Only Id and Idx cross the
 * conversion, so TakePlayerId stays on the client and parses back as 0.
 */
using Nice.Proto;

namespace Splendor
{
    public class NobleInfo
    {
        public int Id { get; set; }
        
        public int Idx { get; set; }
        
        public int TakePlayerId { get; set; }

        public Nice.Proto.NobleInfo BuildProto()
        {
            return new Nice.Proto.NobleInfo()
            {
                Id = Id,
                Idx = Idx,
            };
        }

        public static NobleInfo ParseProto(Nice.Proto.NobleInfo proto)
        {
            return new NobleInfo()
            {
                Id = proto.Id,
                Idx = proto.Idx,
            };
        }
    }
}
