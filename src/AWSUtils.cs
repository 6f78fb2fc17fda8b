using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine;

/// <summary>
/// Uploads files to the storage of the settings: the S3 API at Core storage_url, path-style,
/// into the bucket Core storage_bucket.
/// </summary>
public class AWSUtils
{
	protected static AWSUtils instance = null;

	private AWSUtils()
	{
	}

	public static AWSUtils get_instance()
	{
		if (instance == null)
		{
			instance = new AWSUtils();
		}
		return instance;
	}

	/// <summary>
	/// Puts the file at local_path under the key remote_path, in the background; a failure is
	/// only logged. The body goes as plain bytes (no chunk encoding, no checksum trailer).
	/// </summary>
	public void upload(string local_path, string remote_path)
	{
		AmazonS3Config config = new AmazonS3Config();
		config.ServiceURL = Core.get_instance().storage_url;
		config.ForcePathStyle = true;
		config.RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED;
		AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials("stand-in", "stand-in"), config);

		PutObjectRequest request = new PutObjectRequest();
		request.BucketName = Core.get_instance().storage_bucket;
		request.Key = remote_path;
		request.FilePath = local_path;
		request.UseChunkEncoding = false;

		client.PutObjectAsync(request).ContinueWith(t =>
		{
			if (t.Exception != null)
			{
				Debug.Log("AWSUtils upload failed: " + remote_path + " " + t.Exception.InnerException.Message);
			}
			else
			{
				Debug.Log("AWSUtils uploaded: " + remote_path);
			}
			client.Dispose();
		});
	}
}
