/*
 * Header block of a change data capture record, bound by Newtonsoft.Json from camelCase names.
 * Operation, ChangeSequence and ColumnMask are declared non-nullable, while the other fields may
 * be null.
 */
using System;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

using Newtonsoft.Json;

namespace Core.Shared.API
{
	public class CDCHeaders
	{
		[JsonProperty("operation")]
		public string Operation { get; set; }
		[JsonProperty("changeSequence")]
		public string ChangeSequence { get; set; }
		[JsonProperty("timestamp")]
		public DateTime? Timestamp { get; set; }
		[JsonProperty("streamPosition")]
		public string? StreamPosition { get; set; }
		[JsonProperty("transactionId")]
		public string? TransactionId { get; set; }
		[JsonProperty("changeMask")]
		public string? ChangeMask { get; set; }
		[JsonProperty("columnMask")]
		public string ColumnMask { get; set; }
		/// <summary>
		/// These two fields are nullable, so a missing value stays null rather than becoming 0 or
		/// false.
		/// </summary>
		[JsonProperty("transactionEventCounter")]
		public int? TransactionEventCounter { get; set; }
		[JsonProperty("transactionLastEvent")]
		public bool? TransactionLastEvent { get; set; }
	}
}
