/*
 * Pairs a linked entity's id and type with its local lookup status.
 */
using RenleDex.Standard.Model;

namespace EventApp.Core.HelperClasses.DialogueHelper
{
    public struct EntityInfo
    {
        public int Id { get; set; }
        public EntityType EntityType { get; set; }
        public EntityStatus EntityStatus { get; set; }
    }
}
