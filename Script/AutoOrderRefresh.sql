INSERT INTO order_refresh_request (exec_code, kind, user_id, requested_at)
VALUES (@code, @kind, @userid, CURRENT_TIMESTAMP)
