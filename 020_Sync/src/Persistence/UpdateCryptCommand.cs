using System;
using Common.DB.Models;
using JetBrains.Annotations;

namespace Sync.Persistence;

/// <summary>
/// Brings an encrypted member, its overflow record and its key record into agreement; the overflow
/// is handled first because it can change OverflowId on LocalMember.
/// </summary>
public class UpdateCryptCommand : ISyncDataCommand
{
    [CanBeNull] public LocalMember LocalMember { private get; set; }
    [CanBeNull] public LocalMember? Key { private get; set; }
    [CanBeNull] public LocalMember? Overflow { private get; set; }

    public void Execute(IUnitOfWork unitOfWork)
    {
        ILocalMemberRepository localRepository = unitOfWork.LocalMemberRepository;
        IMemberGraph memberGraph = unitOfWork.MemberGraph;

        // An OverflowId that the graph no longer contains counts as no previous overflow, so a
        // non-null Overflow is inserted as new.
        if (LocalMember!.OverflowId is not null && memberGraph.ContainsLocalMemberById(LocalMember!.OverflowId!.Value))
        {
            // there was an overflow before

            // overflow is deleted or updated
            // if deleted, the inverse relationship needs to be set too.
            long overflowId = LocalMember!.OverflowId!.Value;
            // Loads the previous overflow into the buffer so that it can be deleted or
            // overwritten.
            LocalMember previousOverflow = memberGraph.GetLocalMemberById(overflowId);


            if (Overflow is not null)
            {
                // update overflow
                memberGraph.Update(Overflow!);
                localRepository.Update(Overflow!);
            }
            else
            {
                // delete overflow 
                memberGraph.Delete(previousOverflow);
                // Clearing OverflowId below keeps LocalMember from pointing at the removed record
                // once LocalMember is saved at the end.
                localRepository.DeleteById(overflowId);

                // remove reference 
                LocalMember!.OverflowId = null;
            }
        }
        else if (Overflow is not null)
        {
            // no overflow present
            localRepository.Insert(Overflow!);
            // The repository insert comes first so that Overflow.Id is set before it is copied
            // into OverflowId.
            memberGraph.Insert(Overflow!);
            LocalMember!.OverflowId = Overflow.Id;
        }

        // A crypt member must have a key record that still exists; without one the command throws,
        // after any overflow changes above are already buffered.
        if (LocalMember!.KeyId is not null && memberGraph.ContainsLocalMemberById(LocalMember!.KeyId!.Value))
        {
            // there was a key before and there still is a key
            memberGraph.GetLocalMemberById(LocalMember!.KeyId!.Value);
            
            // so update the key
            localRepository.Update(Key!);
            // Key is not null-checked, so a missing Key value fails here even when the member has
            // a key.
            memberGraph.Update(Key!);
        }
        else
        {
            // there was no key before
            throw new ArgumentException("Local Member should not be Crypt, has no key.");
        }

        // LocalMember is saved last so that the OverflowId changes made above are included.
        memberGraph.GetLocalMemberById(LocalMember.Id);
        localRepository.Update(LocalMember);
        memberGraph.Update(LocalMember);
    }
}
