/*
 * Static helpers for file I/O on worker threads, with results reported through coroutine
 * enumerators. WriteAsync ends by yielding a sentinel object, and GetWriteResult turns the
 * enumerator's Current into a Result by comparing references with those sentinels. A path listed
 * in lockFilePath makes a new write to it skip the work and yield null. writeCounter limits how
 * many writes are in flight. The path lock and the slot are released in the task continuation, or
 * at once when no write starts. Read, Delete and GetSystemFileType run synchronously and report
 * failure as null, false or NONE.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SolteDor
{
	public static class VCLocalFileAccess
	{
		public enum Result
		{
			Loading,
			Success,
			Error,
			ErrorStorageNoSpace,
		}

		public enum SystemFileType
		{
			FILE,
			DIRECTORY,
			NONE,
		}

		// 処理結果IDを定義
		private static readonly object RESULT_ID_SUCCESS					= typeof(VCLocalFileAccess);					// 成功
		/// <summary>
		/// The Type objects serve only as unique sentinels; GetWriteResult compares them by
		/// reference.
		/// </summary>
		private static readonly object RESULT_ID_FAILED_STORAGE_NO_SPACE	= typeof(FailedTypeStorageNoSpace);		// 失敗地タイプ=ストレージ確保失敗
		private static readonly object RESULT_ID_FAILED_EXCEPTION			= typeof(FailedTypeException);					// 失敗地タイプ=Exception
		class FailedTypeStorageNoSpace { }
		class FailedTypeException { }

		// バイナリを書き込んでいるファイル
		private static List<string> lockFilePath = new List<string>();

		// 1, 同時に書き込める数
		private const int maxWriteNum = 2;
		/// <summary>
		/// Counts writes in flight. It is changed only through Interlocked, because the pool thread
		/// decrements it.
		/// </summary>
		private static int writeCounter;

		/// <summary>
		/// Meant to be called after the enumerator has been stepped. Current is null while waiting,
		/// which reads as Loading.
		/// </summary>
		public static Result GetWriteResult(this IEnumerator enumerator)
		{
			var res = enumerator.Current;

			if(res == null)						return Result.Loading;	// 処理中
			if(res == RESULT_ID_SUCCESS)		return Result.Success;	// 成功
			if(res == RESULT_ID_FAILED_STORAGE_NO_SPACE)return Result.ErrorStorageNoSpace;		// 失敗（ストレージ足りない）
			return Result.Error;									// 失敗
		}

		public static IEnumerator WriteAsync(string path, byte[] data)
		{
			var directory = Path.GetDirectoryName(path);

			var completed = false;
			object success = null;

			bool locked;
			lock(lockFilePath) locked = lockFilePath.Contains(path);
			if(!locked)
			{
				// 1. 同時に書きこめるのは by writeCounter
				while(writeCounter > maxWriteNum) yield return null;
				// The wait above passes while the counter is 0, 1 or 2, so up to three writes can
				// be in flight.
				lock(lockFilePath) lockFilePath.Add(path);
				System.Threading.Interlocked.Increment(ref writeCounter);

				// 2, 親のディレクトリが存在しない場合は作る
				System.Exception createDirectoryError = null;
				try
				{
					if(!Directory.Exists(directory))
					{
						Directory.CreateDirectory(directory);
					}
				}
				catch(System.Exception e)
				{
					createDirectoryError = e;
					success = RESULT_ID_FAILED_EXCEPTION; // 完了
				}

				// 3. ストレージの空き容量をチェック
				if(success == null)
				{
					// Uses >= so that data needing exactly the free space is also rejected as no
					// space.
					var freeSpace = VCPlugin.GetFreeSpace(directory);
					if(data.Length >= freeSpace)
					{
						success = RESULT_ID_FAILED_STORAGE_NO_SPACE;//永続ストレージ容量不足
					}
				}

				// writeAsyncが呼ばれている時は
				if(success == null)
				{
					// success is set on the pool thread and read by the coroutine only after
					// completed turns true.
					System.Action action = () =>
					{
						// 5, write
						try
						{
							File.WriteAllBytes(path, data);
							success = RESULT_ID_SUCCESS;					// 成功
							return;
						}
						catch (System.Exception)
						{
							success = RESULT_ID_FAILED_EXCEPTION;			// Exception
						}
						finally
						{
						}
					};

					// 6, 以下を行う非同期メソッド呼び出し
					System.Threading.Tasks.Task.Run(action).ContinueWith(ac =>
					{
						// This callback runs off the main thread and releases the path lock and
						// the slot.
						// the pool thread and the main thread both change these: each change is atomic, or the counter drifts and later writes wait forever
						lock(lockFilePath) lockFilePath.Remove(path);
						System.Threading.Interlocked.Decrement(ref writeCounter);

						completed = true;
					});

					while(!completed) yield return null;
				}
				else
				{
					lock(lockFilePath) lockFilePath.Remove(path);
					System.Threading.Interlocked.Decrement(ref writeCounter);
				}
			}

			// Yields the sentinel, or null when the path was already being written, which
			// GetWriteResult reports as Loading.
			yield return success;
		}

		/// <summary>
		/// Returns null for a missing file and for any read error.
		/// </summary>
		public static byte[] Read(string path)
		{
			if(File.Exists(path))
			{
				try
				{
					var data = File.ReadAllBytes(path);
					return data;
				}
				catch
				{
					return null; // 読み込み失敗
				}
			}
			return null; // 読み込み失敗
		}

		/// <summary>
		/// Yields nothing for a missing file. Otherwise it yields null each frame until the read
		/// ends, then the bytes, so callers use the last element. The continuation also runs after
		/// a failed read, and the last element is then null.
		/// </summary>
		public static IEnumerable<byte[]> ReadAsync(string path)
		{
			if(!File.Exists(path))
			{
				yield break;
			}

			var completed = false;
			byte[] data = null;

			System.Action action = () =>
			{
				try
				{
					data = File.ReadAllBytes(path);
				}
				finally
				{
				}
			};

			System.Threading.Tasks.Task.Run(action).ContinueWith(ac =>
			{
				completed = true;
			});

			while(!completed) yield return null;

			yield return data;
		}

		/// <summary>
		/// Directories are removed with their contents. A missing path still returns true; only an
		/// exception returns false.
		/// </summary>
		public static bool Delete(string path)
		{
			try
			{
				if(File.Exists(path))
				{
					File.Delete(path);
				}
				else if(Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		public static SystemFileType GetSystemFileType(string filePath)
		{
			if (File.Exists(filePath))
			{
				return SystemFileType.FILE;
			}
			if (Directory.Exists(filePath))
			{
				return SystemFileType.DIRECTORY;
			}
			return SystemFileType.NONE;
		}
	}
}
