-- 発注DB（dbOrder_TM）のスキーマとサンプルの処理区分
CREATE TABLE exec_status (
	exec_code varchar(10) PRIMARY KEY,
	exec_name varchar(50) NOT NULL,
	sort_no int NOT NULL
);

CREATE TABLE order_refresh_request (
	exec_code varchar(10) NOT NULL,
	kind varchar(10) NOT NULL,
	user_id varchar(50) NOT NULL,
	requested_at timestamp NOT NULL
);

INSERT INTO exec_status VALUES ('03', '夜間発注', 3), ('01', '定番発注', 1), ('02', '特売発注', 2);
