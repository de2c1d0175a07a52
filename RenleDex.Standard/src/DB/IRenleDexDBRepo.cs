/*
 * Declares a generic record store shared by the app's data clients, with add, read, update and
 * delete operations over a type T, each optionally aimed at a named store. Reads come in awaited
 * and synchronous forms, and most read and delete operations filter with an expression predicate
 * over T. AnalyticsClient uses AddRecord, the store-name form of GetRecords and
 * DeleteRecordsByIds.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RenleDex.Standard.DB
{
  public interface IRenleDexDBRepo
  {
    void AddRecord<T>(T record, string storeName = "");
    void AddRecords<T>(IEnumerable<T> records, string storeName = "");
    /// <summary>
    /// The new() constraint on reads lets an implementation construct T itself when it fills in
    /// records.
    /// </summary>
    Task<List<T>> GetRecords<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new();
    Task<List<T>> GetRecords<T>(string storename = "") where T : new();
    Task<T> GetRecordById<T>(int id, string storename = "") where T : new();
    List<T> GetRecordsWithChildren<T>(Expression<Func<T, bool>> predicate, string storename = "") where T : new();
    Task<List<T>> GetRecordsByIndex<T>(string storename, string indexName, string queryValue) where T : new();
    /// <summary>
    /// TInput is the type of the index value to match; T is the type of the record returned.
    /// </summary>
    Task<T> GetRecordByIndex<TInput, T>(string storename, string indexName, TInput queryValue) where T : new();

    void InsertOrReplaceAllRecordsWithChildren<T>(List<T> records, string storeName = "");
    void InsertOrReplaceRecordWithChildren<T>(T record, string storeName = "");
    /// <summary>
    /// Writes such as this one return void, so callers cannot await their completion.
    /// </summary>
    void DeleteRecordsByIds<T>(List<int> id, string storename = "");
    void DeleteRecordById<T>(int id, string storename = "");
    void UpdateRecord<T>(T records, string storename = "");

    void DeleteRecords<T>(string storename = "");
    void DisposeClient();

    void DeleteRecordsWithChildren<T>(IEnumerable<T> objectsList, string storename = "");
    void DeleteRecordsWithChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new();
    void DeleteRecord<T>(T record);

    List<T> GetRecordsWithOutChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new();
    void DeleteRecordsWithoutChildren<T>(Expression<Func<T, bool>> predicate = null) where T : new();
    int DeleteRecord<T>(Expression<Func<T, bool>> predicate = null) where T : new();
    T GetRecord<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new();
    T GetRecordWithoutChildren<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new();
    int GetRecordsCount<T>(Expression<Func<T, bool>> predicate = null, string storename = "") where T : new();
  }
}
