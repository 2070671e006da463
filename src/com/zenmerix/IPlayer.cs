/*
 * Interface exposing the player properties id, w_w_w_id, name, karma, rank_score and nb_games.
 */
namespace com.zenmerix
{
	public interface IPlayer
	{
		int id { get; set; }
		int w_w_w_id { get; set; }
		string name { get; set; }
		int karma { get; set; }
		float rank_score { get; set; }
		int nb_games { get; set; }
	}
}
