/*
 * Reads orchestration instances and their event history straight from the tables in the dt schema.
 * It uses raw SQL through EF Core, always limited to the "default" task hub, and forwards control
 * operations to AsyncService on the shared InternalContext. GetJobInstanceDetail runs two queries
 * in order. The first is a header query for the instance; its latest execution id fills in a
 * missing executionId. The second is a history query for that execution, starting from a given
 * sequence number. RerunJobInstance builds on it: it reads an instance's name and input, starts a
 * new instance with them and reads that new instance back.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Models.Replications;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Interface;
using JobInstanceHdrDto = BraroLio.Portal.Model.Models.Replications.JobInstanceDataDto;
using JobInstanceDtlDto = BraroLio.Portal.Model.Models.Replications.JobInstanceHistoryDto;

namespace BraroLio.Portal.Service.CoreServices;

public class AsyncJobService : IAsyncJob
{
    private InternalContext _internalContext;

    /// <summary>
    /// Every query filters on this task hub, so instances stored under another hub are never found.
    /// </summary>
    private const string TaskHubName = "default";


    public AsyncJobService(InternalContext internalContext)
    {
        _internalContext = internalContext;
    }

    public async Task<JobInstanceHdrDto> GetJobInstanceDetail(string instanceId, string? executionId = null,
        long? seq = null)
    {

        // FormattableStringFactory keeps {0} and {1} as arguments, so SqlQuery sends them as
        // database parameters rather than pasting them into the text. READ UNCOMMITTED lets the
        // read go ahead without waiting on locks held by running writers, at the cost of possibly
        // seeing rows not yet committed. Column aliases must match the JobInstanceHdrDto property
        // names. LastUpdatedTimeUtc takes the completed time, else the last updated time, else the
        // creation time. ExecutionId is the execution of the newest history event, and Executions
        // counts distinct execution ids.
        var cmdHdr = FormattableStringFactory.Create(
            "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;\r\n " +
            "SELECT  [InstanceID] as InstanceId\r\n" +
            "      ,[Name]\r\n" +
            "   ,[CreatedTime] as  CreatedTimeUtc\r\n " +
            "   ,Coalesce( [CompletedTime], [LastUpdatedTime] , createdTime ) as LastUpdatedTimeUtc\r\n  " +
            "     ,[RuntimeStatus]\r\n " +
            "  ,[ParentInstanceID] as ParentInstanceId \r\n" +
            ",( select p.name from dt.Instances p where p.InstanceID = i.ParentInstanceID and p.TaskHub = i.TaskHub) as ParentName\r\n" +
            ",( select top 1 p.[text] from dt.Payloads p where p.TaskHub = i.TaskHub and p.InstanceID = i.InstanceID and  p.PayloadID = i.InputPayloadID ) as InputPayload\r\n" +
            ",( select top 1 p.[text] from dt.Payloads p where p.TaskHub = i.TaskHub and p.InstanceID = i.InstanceID and  p.PayloadID = i.OutputPayloadID ) as OutputPayload\r\n " +
            ",( select top 1 p.[text] from dt.Payloads p where p.TaskHub = i.TaskHub and p.InstanceID = i.InstanceID and  p.PayloadID = i.CustomStatusPayloadID ) as CustomStatusPayload\r\n  " +
            ",( select top 1 p.[text] from\r\n                 dt.History h  inner join dt.Payloads p on h.TaskHub = p.TaskHub and h.InstanceID = p.InstanceID and  p.PayloadID = h.DataPayloadID\r\n                 where h.TaskHub = i.TaskHub and h.InstanceID = i.InstanceID and h.EventType = 'ExecutionStarted'\r\n                 order by h.SequenceNumber ) as ExecutionStartedInput\r\n       " +
            ",( select top 1 ExecutionID from dt.History h where h.TaskHub = i.TaskHub and h.InstanceID = i.InstanceID order by h.[Timestamp] desc  ) as ExecutionId\r\n       " +
            ",( select count(distinct  ExecutionID) from dt.History h where h.TaskHub = i.TaskHub and h.InstanceID = i.InstanceID  ) as Executions\r\n       " +
            ",( select Count(*) from dt.History h where h.TaskHub = i.TaskHub and h.InstanceID = i.InstanceID and h.EventType = 'OrchestratorStarted' ) as OrchestratorsStarted\r\n       " +
            ",( select Count(*) from dt.History h where h.TaskHub = i.TaskHub and h.InstanceID = i.InstanceID ) as HistoryCount\r\n  " +
            "FROM [dt].[Instances] i\r\n" +
            "  where  InstanceID = {0} and TaskHub = {1}", instanceId, TaskHubName);

        var resultsArr = await _internalContext.CoreRepo.Database.SqlQuery<JobInstanceHdrDto>(cmdHdr).ToListAsync();

        var resultHdr = resultsArr.FirstOrDefault();

        // No header row means the instance does not exist in this hub, which surfaces as an
        // ArgumentOutOfRangeException naming instanceId.
        if (resultHdr == null)
        {
            throw new ArgumentOutOfRangeException(nameof(instanceId), $"Instance {instanceId} not found");
        }

        // Without an explicit execution, the history of the most recent one is returned.
        if (string.IsNullOrEmpty(executionId))
        {
            executionId = resultHdr.ExecutionId;
        }

        // A null start sequence becomes 0, which returns the whole history. A value of 5 returns
        // events 5, 6 and onward, so a caller can fetch only newer events.
        seq ??= 0;


        // The left join keeps events that have no payload. A SubOrchestrationInstanceCreated event
        // is linked to its child by finding an instance with this parent and the same name, plus
        // an ExecutionStarted event with the same task id; the child's input comes from that
        // event's payload. Events named log yield Message and LogLevel from their JSON payload.
        // Completion or termination events yield Success only when the payload is valid JSON, and
        // their raw text becomes ErrorMessage.
        var cmdDetail = FormattableStringFactory.Create(
            "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;\r\n " +
            "select   h.SequenceNumber ,\r\n " +
            "        h.EventType ,\r\n" +
            "       h.TaskID as TaskId , \r\n" +
            "       h.[Timestamp] ,\r\n " +
            "       h.name ,\r\n " +
            "       h.runTimeStatus ,\r\n " +
            "       h.VisibleTime , \r\n" +
            " Iif( eventType = 'SubOrchestrationInstanceCreated' , ( SELECT TOP 1  Ci.InstanceID\r\n        FROM dt.Instances CI INNER JOIN DT.History CH ON CH.TaskHub = CI.TaskHub AND CH.InstanceID = CI.InstanceID\r\n        WHERE CI.ParentInstanceID = H.InstanceID  AND cI.TaskHub = h.TaskHub\r\n         AND cI.Name =  h.Name and  ch.name = h.name and ch.EventType='ExecutionStarted' and ch.TaskId = h.TaskID\r\n    ) , null)  as ChildInstanceId ," +
            "    Iif( p.text is not null and   eventType = 'EventRaised' and name = 'log'  , ( json_value(   p.[text]  , '$.Message') ) , null)  as LogText  ,\r\n    " +
            "Iif( p.text is not null and eventType = 'EventRaised' and name = 'log'  , ( CAST(json_value(   p.[text]  , '$.LogLevel') AS INT) ) , null)  as LogLevel  ,\r\n    " +
            "iif( p.text is not null and eventType in " +
            "('SubOrchestrationInstanceCompleted','TaskCompleted','ExecutionCompleted','ExecutionTerminated')  , " +
            "IIF(isjson(p.[Text]) > 0, Convert(bit,  json_value(   p.[text]  , '$.Success') ), null) ," +
            " null) as Success  ,\r\n " +
            "   iif( p.text is not null and eventType in ('SubOrchestrationInstanceCompleted','TaskCompleted','ExecutionCompleted','ExecutionTerminated')  , p.[text] , null)  as ErrorMessage,\r\n " +
            "   iif( p.text is not null and eventType in ( 'TaskScheduled' )  ,   p.[text]  ,  null)  as TaskInput  ,\r\n " +
            "   iif( p.text is not null and eventType in ( 'TaskCompleted' )  ,   p.[text]  ,  null)  as TaskOutput  ,\r\n    " +
            "Iif( eventType = 'SubOrchestrationInstanceCreated' , ( SELECT TOP 1  cp.text\r\n        FROM dt.Instances CI\r\n        INNER JOIN DT.History CH ON CH.TaskHub = CI.TaskHub AND CH.InstanceID = CI.InstanceID\r\n        " +
            "inner join dt.Payloads cp on cp.TaskHub = Ch.TaskHub and cp.InstanceID = Ch.InstanceID and cp.PayloadID = ch.DataPayloadID\r\n        WHERE CI.ParentInstanceID = H.InstanceID  AND cI.TaskHub = h.TaskHub\r\n         AND cI.Name =  h.Name and  ch.name = h.name and ch.EventType='ExecutionStarted' and ch.TaskId = h.TaskID\r\n    ) , null)  as JobInput ,\r\n    " +
            "iif( p.text is not null and eventType in ( 'SubOrchestrationInstanceCompleted' )  ,   p.[text]  ,  null)  as JobOutput\r\n    \r\n    " +
            "from dt.History H\r\n    " +
            "left join  dt.Payloads p on p.TaskHub = h.TaskHub and p.InstanceID = h.InstanceID and  p.PayloadID = h.DataPayloadID\r\n    " +
            "where h.InstanceID = {0} and h.TaskHub = {1} and h.ExecutionID = {2} and sequenceNumber >= {3}\r\n    " +
            "order by h.SequenceNumber", instanceId, TaskHubName, executionId, seq);


        // Only the history query is wrapped. Its failure becomes an AlsalioAsyncServiceException
        // carrying the instance, execution, sequence and original message, while header query
        // failures pass through unchanged.
        try
        {
            var resultsDetails = await _internalContext.CoreRepo
                .Database.SqlQuery<JobInstanceDtlDto>(cmdDetail)
                .ToListAsync();


            resultHdr.History = resultsDetails.ToList();
        }
        catch (Exception ex)
        {
            throw new AlsalioAsyncServiceException(
                $"Failed to get history for instance {instanceId} and execution {executionId} and seq {seq}. " +
                $"Error = {ex.Message} ");
        }

        return resultHdr;
    }

    public async Task<JobInstanceHdrDto> RerunJobInstance(string instanceId)
    {
        // The header and full history are read first to get the stored input and the job name.
        var dtl = await GetJobInstanceDetail(instanceId);

        var input = dtl.ActualInput;

        var newInstance = await _internalContext.AsyncService.StartJobInstance(((JobInstanceItemDto)dtl).Name, input);

        // A blank id from StartJobInstance is treated as a failed start.
        if (string.IsNullOrWhiteSpace(newInstance))
        {
            throw new AlsalioAsyncServiceException("Failed to start job");
        }

        // The new instance is read back with the same queries, so the result reflects whatever it
        // has recorded at that moment.
        return await GetJobInstanceDetail(newInstance);
    }

    public async Task SuspendJobInstance(string instanceId)
    {
        await _internalContext.AsyncService.SuspendJobInstance(instanceId);
    }

    public async Task TerminateJobInstance(string instanceId)
    {
        // Termination is carried out through CancelJobAsync.
        await _internalContext.AsyncService.CancelJobAsync(instanceId);
    }

    public async Task ResumeJobInstance(string instanceId)
    {
        await _internalContext.AsyncService.ResumeJobInstance(instanceId);
    }

    public async Task PurgeJobInstance(string instanceId)
    {
        await _internalContext.AsyncService.PurgeJobInstance(instanceId);
    }
}
